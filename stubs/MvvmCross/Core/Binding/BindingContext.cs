// Stand-in for MvvmCross 5's MvvmCross.Binding.BindingContext: binding contexts holding bindings with a shared DataContext, and fluent binding sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    // Setting DataContext passes it to every binding.
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<IMvxUpdateableBinding> _bindings = new List<IMvxUpdateableBinding>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null) => _dataContext = dataContext;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }

                _dataContext = value;
                _bindings.ToList().ForEach(b => b.DataContext = value);
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            if (binding != null)
            {
                _bindings.Add(binding);
            }
        }

        public void ClearAllBindings()
        {
            var bindings = _bindings.ToList();
            _bindings.Clear();
            bindings.ForEach(b => b.Dispose());
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
    }

    // Nothing binds until Apply (of the set or of one binding); the parts of each binding may come in any order.
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<Action> _pending = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) => _owner = owner;

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(_owner, target);
            _pending.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            _pending.ForEach(a => a());
            _pending.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        /// <summary>
        /// When For is not called, this stub always binds to "Text", unlike MvvmCross, which looks
        /// up a default target property for the target's type.
        /// </summary>
        private readonly MvxBindingDescription _description = new MvxBindingDescription { TargetName = "Text" };
        private readonly IMvxBindingContextOwner _owner;
        private readonly TTarget _target;
        private string _converterName;
        private bool _applied;

        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            _owner = owner;
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            _description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty) => For(PathOf(targetProperty));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            _description.Source.Path = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => To(PathOf(sourceProperty));

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            _converterName = converterName;
            _description.Source.ConverterParameter = converterParameter;
            return this;
        }

        public void Apply()
        {
            if (_applied)
            {
                return;
            }

            _applied = true;
            var context = _owner.BindingContext ?? throw new InvalidOperationException("Fluent binding applied without a binding context");
            if (_converterName != null)
            {
                _description.Source.Converter = Mvx.Resolve<IMvxValueConverterLookup>().Find(_converterName);
                if (_description.Source.Converter == null)
                {
                    Mvx.Warning("Value converter '{0}' not found", _converterName);
                }
            }

            context.RegisterBinding(_target, MvxFromTextBinder.BindSingle(context.DataContext, _target, _description));
        }

        // x => x.A.B gives "A.B".
        private static string PathOf(LambdaExpression expression)
        {
            // Only member accesses are walked, so an indexer stops the path: x => x.Items[0].Name
            // gives "Name" here, while MvvmCross's property expression parser keeps the indexer in
            // the path.
            var parts = new List<string>();
            for (var node = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body; node is MemberExpression member; node = member.Expression)
            {
                parts.Insert(0, member.Member.Name);
            }

            return string.Join(".", parts);
        }
    }
}
