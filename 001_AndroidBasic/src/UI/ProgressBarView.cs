/*
 * A LinearLayout subclass that builds the same title, horizontal bar and two-label row as the
 * dialog version, but as a view for embedding. Every constructor ends in Init, which creates the
 * inner layout. That layout is exposed through GetMyView rather than added as a child, so the
 * caller places it in the hierarchy. Properties then read or change the inner views, with Title
 * and the value labels posting their writes to the main thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace Android.Basic.UI
{
    public class ProgressBarView : Widget.LinearLayout
    {
        LinearLayout ll;
        ProgressBar progressBar;
        TextView valTxt, maxTxt, tvText;

        /// <summary>
        /// The three constructors cover creation from code and inflation from XML with or without a
        /// style attribute; each runs the same Init.
        /// </summary>
        public ProgressBarView(Android.Content.Context context) : base(context)
        {
            Init(context);
        }

        public ProgressBarView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public ProgressBarView(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        void Init(Android.Content.Context context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            int paddingPixel = 0;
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

            progressBar = new ProgressBar(context, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);
            progressBar.Indeterminate = true;
             // ScaleY draws the bar three times taller without changing its measured height, so it
             // can overlap the views above and below it.
             progressBar.ScaleY = 3f;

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
        }

        /// <summary>
        /// Returns the inner layout so the caller can add it to a parent; each call returns the
        /// same instance.
        /// </summary>
        public View GetMyView() => ll;

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {

        }

        public Color ProgressColor
        {
             // Tints only the indeterminate animation with Multiply; determinate progress keeps
             // the drawable's own color.
             set => progressBar.IndeterminateDrawable.SetColorFilter(value, Android.Graphics.PorterDuff.Mode.Multiply);
        }

        public void SetProgress(int progress)
        {
            progressBar.SetProgress(progress, true);
        }

        public ViewStates ValueStates { set { maxTxt.Visibility = value; valTxt.Visibility = value; } }

        /// <summary>
        /// The getter reads the view now while the setter posts, so reading right after a set can
        /// still return the old text.
        /// </summary>
        public string Title { get { return tvText.Text; } set => MainThread.BeginInvokeOnMainThread(() => tvText.Text = value); }

        public string ValueLeft { get { return valTxt.Text; } set => MainThread.BeginInvokeOnMainThread(() => valTxt.Text = value); }
        public string ValueRight { get { return maxTxt.Text; } set => MainThread.BeginInvokeOnMainThread(() => maxTxt.Text = value); }

        public float Opacity
        {
            // Reads only maxTxt; the setter keeps both labels at the same alpha, from 0
            // transparent to 1 opaque.
            get => maxTxt.Alpha;
            set
            {
                maxTxt.Alpha = value;
                valTxt.Alpha = value;
            }
        }

        public Color TextColor
        {
            set
            {
                tvText.SetTextColor(value);
                valTxt.SetTextColor(value);
                maxTxt.SetTextColor(value);
            }
        }

        /// <summary>
        /// Must be false for SetProgress to show; Init leaves it true.
        /// </summary>
        public bool Indeterminate
        {
            get => progressBar.Indeterminate;
            set => progressBar.Indeterminate = value;
        }

        /// <summary>
        /// SetProgress values are read against this; with Maximum 200, SetProgress(50) fills a
        /// quarter of the bar.
        /// </summary>
        public int Maximum
        {
            get => progressBar.Max;
            set => progressBar.Max = value;
        }

        public void SetBackgroundDrawableResource(int resId)
        {
            // Sets the background of the inner layout returned by GetMyView.
            ll.SetBackgroundResource(resId);
        }
    }
}
