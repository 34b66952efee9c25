// Stand-in for Android's activity manager: starts the app's activities (declared by their
// [Activity] attributes) with their lifecycle and back stack, hands other intents to the phone's
// other apps (printed, and answered by the person where a result is due), asks for permissions,
// and delivers broadcasts to the receivers the app declares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace StandIn
{
    public static class Launcher
    {
        public const string DocumentsAuthority = "com.android.externalstorage.documents";

        public static Type MainActivity => Phone.App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        public static void Start(Context from, Intent intent, int requestCode)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            var caller = from as Activity ?? Phone.TopActivity;
            if (intent.Component != null)
            {
                if (intent.Component.GetCustomAttribute<ActivityAttribute>() == null)
                    throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.FullName
                        + "; have you declared this activity in your AndroidManifest.xml?");
                Phone.Main.Post(() => Launch(intent.Component, intent, caller, requestCode));
                return;
            }
            Phone.Print("intent", intent.ToString());
            switch (intent.Action)
            {
                case Intent.ActionDelete when intent.Data?.Scheme == "package":
                    var package = intent.Data.ToString().Substring("package:".Length);
                    Phone.Ask("uninstall " + package, (ok, _) =>
                    {
                        if (ok) Phone.Info.Packages.RemoveAll(p => p.Name == package);
                    });
                    break;
                case Android.Speech.RecognizerIntent.ActionRecognizeSpeech when requestCode >= 0:
                    Phone.Ask("speech", (ok, words) => Reply(caller, requestCode, ok,
                        new Intent().PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { words ?? "" })));
                    break;
                case Intent.ActionOpenDocumentTree when requestCode >= 0:
                    Phone.Ask("folder", (ok, folder) =>
                    {
                        folder = (folder ?? "").Trim('/');
                        if (ok) Directory.CreateDirectory(Path.Combine(Phone.Primary, folder));
                        var tree = "content://" + DocumentsAuthority + "/tree/" + Uri.EscapeDataString("primary:" + folder);
                        Reply(caller, requestCode, ok, new Intent().SetData(Android.Net.Uri.Parse(tree)));
                    });
                    break;
            }
        }

        static void Reply(Activity caller, int requestCode, bool ok, Intent data) =>
            Phone.Main.Post(() => caller.DeliverResult(requestCode, ok ? Result.Ok : Result.Canceled, ok ? data : null));

        static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var previous = Phone.TopActivity;
            bool singleTop = attr.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            // When the same class is on top, this drops the intent; Android passes it to that
            // activity's OnNewIntent. A singleTask or singleInstance activity lower in the stack
            // gets a new instance here, where Android reuses it and finishes the activities above
            // it.
            if (previous?.GetType() == type && (singleTop || attr.LaunchMode >= LaunchMode.SingleTask)) return;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            previous?.Pause();
            Phone.Activities.Add(activity);
            Bring(activity, attr, true);
            previous?.Stop();
        }

        /// <summary>Creates, starts and lays out an activity, its window at windowAt or on top; on
        /// top it is resumed, behind another it is stopped.</summary>
        static void Bring(Activity activity, ActivityAttribute attr, bool top, int windowAt = -1)
        {
            activity.Title = Phone.Res.Resolve(attr.Label ?? Phone.Manifest.Label);
            activity.SetTheme(Phone.Res.Reference(attr.Theme));
            Windows.Show(activity.Window, windowAt);
            activity.Create();
            activity.Start();
            if (top) Resume(activity);
            else activity.Stop();
            Windows.RequestLayout(activity);
        }

        /// <summary>Resumes the activity now on top; its options menu is made the first time.</summary>
        static void Resume(Activity activity)
        {
            activity.Resume();
            if (activity.OptionsMenu != null) return;
            var menu = new AndroidX.AppCompat.View.Menu.MenuBuilder(activity);
            activity.OnCreateOptionsMenu(menu);
            activity.OptionsMenu = menu;
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            Phone.Main.Post(() =>
            {
                bool top = activity == Phone.TopActivity;
                if (top) activity.Pause();
                Close(activity);
                var next = Phone.TopActivity;
                if (top && next != null)
                {
                    if (activity.RequestCode >= 0 && activity.Caller == next)
                        next.DeliverResult(activity.RequestCode, Result.Canceled, null);
                    next.Start();
                    Resume(next);
                }
                activity.Stop();
                activity.Destroy();
                activity.IsDestroyed = true;
            });
        }

        static void Close(Activity activity)
        {
            Phone.Activities.Remove(activity);
            foreach (var w in Phone.Windows.Where(w => w.Context == activity).ToList()) Windows.Remove(w);
        }

        /// <summary>Destroys the activity and makes a new one of its class in its place, as a
        /// configuration change does.</summary>
        public static void Recreate(Activity old)
        {
            if (old.IsFinishing || old.IsDestroyed) return;
            old.IsFinishing = true;
            Phone.Main.Post(() =>
            {
                int index = Phone.Activities.IndexOf(old);
                if (index < 0) return;
                int windowAt = Phone.Windows.IndexOf(old.Window);
                bool top = old == Phone.TopActivity;
                if (top) old.Pause();
                old.Stop();
                old.Destroy();
                old.IsDestroyed = true;
                Close(old);
                var fresh = (Activity)Activator.CreateInstance(old.GetType());
                fresh.Intent = old.Intent;
                fresh.Caller = old.Caller;
                fresh.RequestCode = old.RequestCode;
                Phone.Activities.Insert(index, fresh);
                Bring(fresh, old.GetType().GetCustomAttribute<ActivityAttribute>(), top, Math.Min(windowAt, Phone.Windows.Count));
            });
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            void Answer(bool ok)
            {
                if (ok) { Phone.Granted.UnionWith(permissions); Phone.SaveGrants(); }
                var results = permissions.Select(p => Phone.Granted.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
                Phone.Main.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
            }
            // One answer grants or denies the whole set, while Android's dialog lets the person
            // grant some and deny others.
            if (permissions.All(Phone.Granted.Contains)) Answer(true);
            else Phone.Ask("permission " + string.Join(" ", permissions), (ok, _) => Answer(ok));
        }

        /// <summary>Delivers a broadcast to each receiver class whose [IntentFilter] names the action.</summary>
        public static void Broadcast(string action)
        {
            var receivers = Phone.App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)
                && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
            foreach (var type in receivers)
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, new Intent(action));
        }
    }
}
