using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AppCoreUI.Droid.Controls
{
    /// <summary>
    /// A seek bar that we track some auxiliary progress states that are nice to have, 
    /// such as keeping track of the previous position.
    /// </summary>
    public class AdaSeekBar : SeekBar
    {
        /// <summary>
        /// Stored only; the seek bar never updates it, so callers set it themselves.
        /// </summary>
        private int _previousPosition;

        public int PreviousPosition
        {
            get => _previousPosition;

            set { _previousPosition = value; }
        }

        public AdaSeekBar(Context context) : base(context)
        {
        }

        public AdaSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdaSeekBar(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }
    }
}
