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
            // Requires an Activity whose window has a focused view; any other context or no
            // focused view throws NullReferenceException.
            inputMethodManager.HideSoftInputFromWindow((context as Activity).CurrentFocus.WindowToken, 0);
        }

    }
}
