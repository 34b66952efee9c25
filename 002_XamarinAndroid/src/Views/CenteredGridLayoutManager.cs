/*
 * Lays out RecyclerView items with a GridLayoutManager whose side padding comes from the host
 * view's measured width, so columns of a given width sit centred. Every constructor stores the
 * RecyclerView and column width that PaddingLeft reads, and PaddingRight returns the same value.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Math = System.Math;
namespace XamarinAndroid.Views
{
    public class CenteredGridLayoutManager : GridLayoutManager
    {
        private int _columnWidth;
        private RecyclerView _recyclerView;

        public CenteredGridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, RecyclerView recyclerView, int columnWidth) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _recyclerView = recyclerView;
            _columnWidth = columnWidth;
        }

        public CenteredGridLayoutManager(Context context, int spanCount, RecyclerView recyclerView, int columnWidth) : base(context, spanCount)
        {
            _recyclerView = recyclerView;
            _columnWidth = columnWidth;
        }

        public CenteredGridLayoutManager(Context context, int spanCount, [GeneratedEnum] int orientation, bool reverseLayout, RecyclerView recyclerView, int columnWidth) : base(context, spanCount, orientation, reverseLayout)
        {
            _recyclerView = recyclerView;
            _columnWidth = columnWidth;
        }

        public override int PaddingLeft
        {
            get
            {
                var res = 0.0;
                var sumWidth = _columnWidth * SpanCount;
                // When the columns fill or overflow the width, the normal padding is kept. This
                // includes the time before measurement, when MeasuredWidth is 0.
                if (sumWidth >= _recyclerView.MeasuredWidth)
                    return base.PaddingLeft;
                // The spare width is split into SpanCount + 1 equal gaps. For example, a width of
                // 1000 with 3 columns of 200 gives (1000 - 600) / 4 = 100.
                res = Math.Round((double)(_recyclerView.MeasuredWidth / (1f + SpanCount) - sumWidth / (1f + SpanCount)));
                return (int)res;
            }
        }

        public override int PaddingRight
        {
            get
            {
                // The same centring value as the left side, so the columns sit in the middle.
                return PaddingLeft;
            }
        }
    }
}
