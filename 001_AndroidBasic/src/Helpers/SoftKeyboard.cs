using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Basic.Helpers
{
    public class SoftKeyboard
    {
        public static void HideSoftKeyboard(Context context)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            // Does nothing unless the context is an Activity whose window has a focused view.
            var focusedView = (context as Activity)?.CurrentFocus;
            if (focusedView != null)
                inputMethodManager.HideSoftInputFromWindow(focusedView.WindowToken, 0);
        }

    }
}
