/*
 * Runs a given action on a background thread as an Android AsyncTask; completion is not raised
 * automatically, so callers must call NotifyCompletedTask, which raises TaskCompleted on the main
 * thread.
 */
using System;
using Android.OS;
using Xamarin.Essentials;

namespace Android.Basic.Core
{
    public class AsyncTasker : AsyncTask<Java.Lang.Void, Java.Lang.Void, Java.Lang.Void>
    {
        private Action Action { get; }

        public event EventHandler<object> TaskCompleted;

        public void NotifyCompletedTask(object result)
        {
            MainThread.BeginInvokeOnMainThread(() => TaskCompleted?.Invoke(this, result));
        }

        public AsyncTasker(Action action) { Action = action; }

        protected override Java.Lang.Void RunInBackground(params Java.Lang.Void[] @params)
        {
            Action?.Invoke();

            return null;
        }
    }
}
