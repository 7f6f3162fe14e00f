// Stand-in for MvvmCross 5's MvvmCross.Binding.Combiners: value combiner bases and the named combiner registry.
using System.Collections.Generic;

namespace MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        /// <summary>
        /// Combiners here receive the already evaluated values of their inner steps, whereas
        /// MvvmCross passes the source steps themselves and the combiner reads each step's value.
        /// </summary>
        bool TryGetValue(IList<object> values, out object value);
    }

    public abstract class MvxValueCombiner : IMvxValueCombiner
    {
        public virtual bool TryGetValue(IList<object> values, out object value)
        {
            value = MvxBindingConstant.UnsetValue;
            return false;
        }
    }

    public abstract class MvxValueCombiner<T> : MvxValueCombiner
    {
        public sealed override bool TryGetValue(IList<object> values, out object value)
        {
            var ok = TryGetValue(values, out T typed);
            value = ok ? typed : MvxBindingConstant.UnsetValue;
            return ok;
        }

        protected abstract bool TryGetValue(IList<object> values, out T value);
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);
    }

    public class MvxValueCombinerRegistry : IMvxValueCombinerRegistry
    {
        private readonly Dictionary<string, IMvxValueCombiner> _combiners = new Dictionary<string, IMvxValueCombiner>();

        public void AddOrOverwrite(string name, IMvxValueCombiner combiner)
        {
            lock (_combiners)
            {
                _combiners[name] = combiner;
            }
        }

        public IMvxValueCombiner Find(string name)
        {
            lock (_combiners)
            {
                return _combiners.TryGetValue(name, out var combiner) ? combiner : null;
            }
        }
    }
}
