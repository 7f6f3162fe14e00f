// Stand-in for MvvmCross 5's MvvmCross.Binding root namespace: binding modes and constants.
namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    public static class MvxBindingConstant
    {
        /// <summary>
        /// The value of a source that cannot be read (a null step on the path, a missing property, a failed conversion).
        /// </summary>
        public static readonly object UnsetValue = new MvxUnsetValue();

        /// <summary>
        /// A converter may return this to leave the target as it is.
        /// </summary>
        public static readonly object DoNothing = new MvxDoNothingValue();

        private sealed class MvxUnsetValue
        {
            public override string ToString() => "{Mvx.UnsetValue}";
        }

        private sealed class MvxDoNothingValue
        {
            public override string ToString() => "{Mvx.DoNothing}";
        }
    }
}
