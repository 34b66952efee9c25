/*
 * Wraps an AlertDialog that shows a title, a horizontal progress bar and a row of two labels, left
 * and right, all built in code. The constructor builds the view tree and the dialog, which starts
 * non-cancelable. Setters then change text, colors, progress mode and cancel behavior on those
 * same views. Show and Hide drive the dialog, and a cancel by the user is forwarded as the
 * Cancelled event. Title and the two value labels post their change to the main thread, while the
 * other setters touch the views directly.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Essentials;

namespace Android.Basic.UI
{
    public class ProgressBarDialog
    {
        AlertDialog dialog;
        LinearLayout ll;
        ProgressBar progressBar;
        TextView valTxt, maxTxt, tvText;
        AlertDialog.Builder builder;

        public event EventHandler Cancelled;

        public ProgressBarDialog(Context context)
        {
            // Raw pixels, not dp, so the padding looks smaller on denser screens.
            int paddingPixel = 30;
            ll = new LinearLayout(context);
            ll.Orientation = Orientation.Vertical;
            ll.SetPadding(paddingPixel, paddingPixel, paddingPixel, paddingPixel);
            ll.SetGravity(GravityFlags.Center);
            LinearLayout.LayoutParams lllp = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            LinearLayout.LayoutParams llpTv = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            llpTv.Gravity = GravityFlags.Left;

            tvText = new TextView(context);
            tvText.Text = "Loading ...";
            tvText.SetTextColor(Color.Black);
            tvText.SetTextSize(Android.Util.ComplexUnitType.Dip, 18);
            tvText.LayoutParameters = llpTv;
            ll.AddView(tvText);

            LinearLayout.LayoutParams llpPb = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);

            // The horizontal style gives a flat bar instead of the default spinner; it starts
            // indeterminate, so SetProgress values show only after Indeterminate is set false.
            progressBar = new ProgressBar(context, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);
            progressBar.Indeterminate = true;

            progressBar.SetPadding(0, 0, 0, 0);
            progressBar.LayoutParameters = llpPb;

            ll.AddView(progressBar);

            var relaiveLay = new RelativeLayout(context);
            var rrp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            relaiveLay.LayoutParameters = rrp;


            valTxt = new TextView(context);
            valTxt.Text = "25";
            valTxt.SetTextColor(Color.White);
            valTxt.LayoutParameters = llpTv;

            var llpMax = new RelativeLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            llpMax.AddRule(LayoutRules.AlignParentRight);
            maxTxt = new TextView(context);
            maxTxt.LayoutParameters = llpMax;
            maxTxt.Text = "100";
            maxTxt.SetTextColor(Color.White);

            relaiveLay.AddView(valTxt);
            relaiveLay.AddView(maxTxt);

            ll.AddView(relaiveLay);

            lllp.Gravity = GravityFlags.Center;
            ll.LayoutParameters = lllp;



            builder = new AlertDialog.Builder(context);

            builder.SetCancelable(false);
            builder.SetView(ll);
            dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(false);
            // Cancel is raised only when the user cancels; Hide dismisses without it, so Cancelled
            // means a user action.
            dialog.CancelEvent += Dialog_CancelEvent;

            if (dialog.Window != null)
            {
                WindowManagerLayoutParams layprm = new WindowManagerLayoutParams
                    (
                        ViewGroup.LayoutParams.MatchParent,
                        ViewGroup.LayoutParams.MatchParent,
                        Android.Views.WindowManagerTypes.Phone,
                        WindowManagerFlags.Fullscreen, Format.Translucent
                    );
                // CopyFrom brings in the window's current attributes; width and height are then
                // set to wrap, so the window fits the layout rather than filling the screen.
                layprm.CopyFrom(dialog.Window.Attributes);
                layprm.Width = ViewGroup.LayoutParams.WrapContent;
                layprm.Height = ViewGroup.LayoutParams.WrapContent;

                dialog.Window.Attributes = layprm;
            }
        }

        private void Dialog_CancelEvent(object sender, EventArgs e)
        {
            // The args are null, not EventArgs.Empty, so handlers must not read them.
            Cancelled?.Invoke(this, null);
        }

        public Color ProgressColor
        {
            // Tints only the indeterminate drawable; Multiply scales its colors by the given
            // color, so determinate progress keeps its own color.
            set => progressBar.IndeterminateDrawable.SetColorFilter(value, Android.Graphics.PorterDuff.Mode.Multiply);
        }

        public void SetProgress(int progress)
        {
            // True animates to the new value, which is read against the bar's Max; this class
            // leaves Max at its default of 100.
            progressBar.SetProgress(progress, true);
        }

        public ViewStates ValueStates { set { maxTxt.Visibility = value; valTxt.Visibility = value; } }
        /// <summary>
        /// Posted to the main thread, so it may be set from a worker thread; the text changes after
        /// the call returns, not during it.
        /// </summary>
        public string Title { set => MainThread.BeginInvokeOnMainThread(() => tvText.Text = value); }

        public string ValueLeft { set => MainThread.BeginInvokeOnMainThread(() => valTxt.Text = value); }
        public string ValueRight { set => MainThread.BeginInvokeOnMainThread(() => maxTxt.Text = value); }

        /// <summary>
        /// Touches the views directly, so call it on the UI thread, as with ValueStates,
        /// ProgressColor and SetProgress.
        /// </summary>
        public Color TextColor {
            set
            {
                tvText.SetTextColor(value);
                valTxt.SetTextColor(value);
                maxTxt.SetTextColor(value);
            }
        }

        public bool Indeterminate {  set => progressBar.Indeterminate = value;}

        public bool Cancelable
        {
            set
            {
                // True lets back and outside taps cancel the dialog, which raises Cancelled.
                dialog.SetCancelable(value);
                dialog.SetCanceledOnTouchOutside(value);
                builder.SetCancelable(value);
            }
        }

        public void SetBackgroundDrawableResource(int resId)
        {
            // Sets the background of the inner layout that holds the title, bar and labels, not of
            // the dialog window.
            ll.SetBackgroundResource(resId);
        }

        public void Show()
        {
            dialog.Show();
        }

        /// <summary>
        /// With the default setNull true, the dialog is dismissed and its reference dropped. After
        /// that, Show on this instance throws and a new instance is needed. Pass false to hide and
        /// show again.
        /// </summary>
        public void Hide(bool setNull = true)
        {
            // The null check makes repeated calls harmless once the dialog is dropped.
            if (dialog != null)
            {
                dialog.Hide();
                if (setNull)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
            }
        }
    }
}
