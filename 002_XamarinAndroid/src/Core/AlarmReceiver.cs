/*
 * Posts a notification when the device's boot-completed broadcast arrives. The attributes on the
 * class register the receiver at low priority. OnReceive builds three parts: a pending intent that
 * reopens MainActivity, a big-text style, and a wearable extender whose background is decoded from
 * a drawable. It then combines them in one builder on the "channel_id" channel and posts the
 * result under notification id 0.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Java.Interop;
using XamarinAndroid;
using XamarinAndroid.Core;

namespace XamarinAndroid.Core
{
    [BroadcastReceiver]
    [IntentFilter(new string[] { Intent.ActionBootCompleted }, Priority = (int)IntentFilterPriority.LowPriority)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string message = "This is a sample message";
            string title = "this is a sample title";

            Intent mainIntent = new Intent(context, typeof(MainActivity));
            // CancelCurrent cancels any existing pending intent with the same request code 0 and
            // the same intent before creating this one, so a tap carries the newly built intent.
            PendingIntent contentIntent = PendingIntent.GetActivity(context, 0, mainIntent, PendingIntentFlags.CancelCurrent);

            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(context);

            Notification.BigTextStyle bigStyle = new Notification.BigTextStyle();
            bigStyle.BigText(message);

            var backgroundImage = Resource.Drawable.ncStyleDefaultsNotificationActivatedLgXhdpi;
            var wearBuilder = new Notification.WearableExtender();
            wearBuilder.SetBackground(BitmapFactory.DecodeResource(context.Resources, backgroundImage));

            var notificationBuilder = new Notification.Builder(context, "channel_id")
              .SetContentIntent(contentIntent)
              .SetSmallIcon(Resource.Drawable.ncStyleDefaultsNotificationActivatedLgXhdpi)
              .SetContentTitle(title)
              .SetContentText(message)
              .SetStyle(bigStyle)
              .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
              .SetAutoCancel(true)
              .Extend(wearBuilder);

            var myNotification = notificationBuilder.Build();
            // The id is fixed at 0, so each new post replaces the earlier notification from this
            // receiver instead of adding another one.
            notificationManager.Notify(0, myNotification);
        }
    }
}
