/*
 * Starts an activity of a given type from a context after saving the optional parameter and the
 * starting context in static fields shared by every call.
 */
using Android.App;
using Android.Content;
using System;

namespace Android.Basic.Helpers
{
    public class NavigationService
    {
        static object parameter;
        public static object Parameter { set => parameter = value; }
        // Held weakly, so a finished activity can still be collected.
        static WeakReference<Context> currentContext;
        static Context CurrentContext { set => currentContext = new WeakReference<Context>(value); }
     
        public static void Navigate(Context context, Type ActivityType, object parameter = null)
        {
            // A null argument clears the parameter left by an earlier navigation.
            if (parameter != null)
                Parameter = parameter;
            else
                Parameter = null;
            CurrentContext = context;
            global::Android.Content.Intent intent = new global::Android.Content.Intent(context, ActivityType);
            context.StartActivity(intent);
        }
    }
}
