// Stand-in for MvvmCross 5's MvvmCross.Binding.Combiners: value combiner bases, the named combiner registry, and the built-in combiners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        Type SourceType(IEnumerable<IMvxSourceStep> steps);

        void SetValue(IEnumerable<IMvxSourceStep> steps, object value);

        bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);

        IEnumerable<Type> SubStepTargetTypes(IEnumerable<IMvxSourceStep> subSteps, Type overallTargetType);
    }

    /// <summary>
    /// Combiner base. The default TryGetValue reads every step's value; if one cannot be read the result is unset,
    /// else <see cref="TryCombine"/> decides.
    /// </summary>
    public abstract class MvxValueCombiner : IMvxValueCombiner
    {
        public virtual Type SourceType(IEnumerable<IMvxSourceStep> steps) => typeof(object);

        public virtual void SetValue(IEnumerable<IMvxSourceStep> steps, object value)
        {
        }

        public virtual bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value)
        {
            var values = steps.Select(s => s.GetValue()).ToList();
            if (values.Any(v => v == MvxBindingConstant.UnsetValue))
            {
                value = MvxBindingConstant.UnsetValue;
                return false;
            }

            return TryCombine(values, out value);
        }

        protected virtual bool TryCombine(IList<object> values, out object value)
        {
            value = MvxBindingConstant.UnsetValue;
            return false;
        }

        public virtual IEnumerable<Type> SubStepTargetTypes(IEnumerable<IMvxSourceStep> subSteps, Type overallTargetType)
            => subSteps.Select(_ => typeof(object));
    }

    /// <summary>
    /// Combiner producing a T from the values of its steps.
    /// </summary>
    public abstract class MvxValueCombiner<T> : MvxValueCombiner
    {
        public override Type SourceType(IEnumerable<IMvxSourceStep> steps) => typeof(T);

        protected sealed override bool TryCombine(IList<object> values, out object value)
        {
            if (TryGetValue(values, out T typed))
            {
                value = typed;
                return true;
            }

            value = MvxBindingConstant.UnsetValue;
            return false;
        }

        protected abstract bool TryGetValue(IList<object> values, out T value);
    }

    public interface IMvxValueCombinerLookup
    {
        IMvxValueCombiner Find(string combinerName);
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);
    }

    public class MvxValueCombinerRegistry : IMvxValueCombinerRegistry, IMvxValueCombinerLookup
    {
        private readonly Dictionary<string, IMvxValueCombiner> _combiners = new Dictionary<string, IMvxValueCombiner>();

        public void AddOrOverwrite(string name, IMvxValueCombiner combiner)
        {
            lock (_combiners)
            {
                _combiners[name] = combiner;
            }
        }

        public IMvxValueCombiner Find(string combinerName)
        {
            if (string.IsNullOrEmpty(combinerName))
            {
                return null;
            }

            lock (_combiners)
            {
                _combiners.TryGetValue(combinerName, out var combiner);
                return combiner;
            }
        }
    }

    /// <summary>
    /// Format('{0} of {1}', A, B): string.Format of the first value with the rest.
    /// </summary>
    public class MvxFormatValueCombiner : MvxValueCombiner<string>
    {
        protected override bool TryGetValue(IList<object> values, out string value)
        {
            if (values.Count == 0 || !(values[0] is string format))
            {
                value = null;
                return false;
            }

            value = string.Format(CultureInfo.CurrentCulture, format, values.Skip(1).ToArray());
            return true;
        }
    }

    /// <summary>
    /// If(Condition, WhenTrue[, WhenFalse]).
    /// </summary>
    public class MvxIfValueCombiner : MvxValueCombiner
    {
        protected override bool TryCombine(IList<object> values, out object value)
        {
            if (values.Count < 2)
            {
                value = MvxBindingConstant.UnsetValue;
                return false;
            }

            value = values[0].ConvertToBoolean() ? values[1] : values.Count > 2 ? values[2] : MvxBindingConstant.UnsetValue;
            return value != MvxBindingConstant.UnsetValue;
        }
    }

    public class MvxNotValueCombiner : MvxValueCombiner<bool>
    {
        protected override bool TryGetValue(IList<object> values, out bool value)
        {
            value = values.Count == 0 || !values[0].ConvertToBoolean();
            return true;
        }
    }

    public class MvxAndValueCombiner : MvxValueCombiner<bool>
    {
        protected override bool TryGetValue(IList<object> values, out bool value)
        {
            value = values.All(v => v.ConvertToBoolean());
            return true;
        }
    }

    public class MvxOrValueCombiner : MvxValueCombiner<bool>
    {
        protected override bool TryGetValue(IList<object> values, out bool value)
        {
            value = values.Any(v => v.ConvertToBoolean());
            return true;
        }
    }

    /// <summary>
    /// Wraps a value converter so it can be used as a function in a binding: Name(Value[, Parameter]).
    /// </summary>
    public class MvxValueConverterValueCombiner : MvxValueCombiner
    {
        private readonly IMvxValueConverter _converter;

        public MvxValueConverterValueCombiner(IMvxValueConverter converter)
        {
            _converter = converter;
        }

        private Type _targetType = typeof(object);

        public override IEnumerable<Type> SubStepTargetTypes(IEnumerable<IMvxSourceStep> subSteps, Type overallTargetType)
        {
            _targetType = overallTargetType ?? typeof(object);
            return base.SubStepTargetTypes(subSteps, overallTargetType);
        }

        protected override bool TryCombine(IList<object> values, out object value)
        {
            if (values.Count == 0)
            {
                value = MvxBindingConstant.UnsetValue;
                return false;
            }

            value = _converter.Convert(values[0], _targetType, values.Count > 1 ? values[1] : null, CultureInfo.CurrentUICulture);
            return value != MvxBindingConstant.UnsetValue;
        }
    }
}
