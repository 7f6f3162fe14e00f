/*
 * Forwards GridLayoutManager span-size queries and the column count to an ISpannableAdapter, so
 * the adapter decides how many columns each position takes.
 */
using Android.Support.V7.Widget;

namespace AppCoreUI.Droid.Adapters
{
    public class SpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private ISpannableAdapter _adapter;

        public SpanSizeLookup(ISpannableAdapter adapter)
        {
            _adapter = adapter;
        }

        public int MaxColumnCount
        {
            get { return _adapter.MaxColumnCount; }
        }

        public override int GetSpanSize(int position)
        {
            return _adapter.SpanSizeForPosition(position);
        }
    }
}
