// Stand-in for MvvmCross 5's fluent bindings (MvvmCross.Binding.BindingContext): CreateBindingSet().Bind(x).For(..).To(..).WithConversion(..).Apply().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Parse.Binding;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxApplicable
    {
        void Apply();
    }

    internal interface IMvxClearKeyedApplicable
    {
        void SetClearBindingKey(object clearBindingKey);
    }

    /// <summary>
    /// Collects one binding's parts in any order; they are turned into a description when applied.
    /// </summary>
    public abstract class MvxBaseFluentBindingDescription<TTarget> : IMvxApplicable, IMvxClearKeyedApplicable
        where TTarget : class
    {
        private readonly IMvxBindingContextOwner _bindingContextOwner;
        private string _targetName;
        private string _sourcePath;
        private string _sourceDescription;
        private string _converterName;
        private IMvxValueConverter _converter;
        private object _converterParameter;
        private bool _hasFallback;
        private object _fallback;
        private bool _hasCommandParameter;
        private object _commandParameter;
        private MvxBindingMode _mode = MvxBindingMode.Default;
        private string _fullDescription;
        private object _clearBindingKey;

        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
        {
            _bindingContextOwner = bindingContextOwner;
            Target = target;
        }

        protected TTarget Target { get; }

        protected void SetTargetName(string name) => _targetName = name;

        protected void SetSourcePath(string path)
        {
            _sourcePath = path;
            _sourceDescription = null;
        }

        protected void SetSourceDescription(string description)
        {
            _sourceDescription = description;
            _sourcePath = null;
        }

        protected void SetFullDescription(string description) => _fullDescription = description;

        protected void SetMode(MvxBindingMode mode) => _mode = mode;

        protected void SetConverter(string name, IMvxValueConverter converter, object parameter)
        {
            _converterName = name;
            _converter = converter;
            _converterParameter = parameter;
        }

        protected void SetFallback(object fallback)
        {
            _hasFallback = true;
            _fallback = fallback;
        }

        protected void SetCommandParameter(object parameter)
        {
            _hasCommandParameter = true;
            _commandParameter = parameter;
        }

        void IMvxClearKeyedApplicable.SetClearBindingKey(object clearBindingKey) => _clearBindingKey = clearBindingKey;

        public MvxBindingDescription CreateBindingDescription()
        {
            var parser = Mvx.TryResolve<IMvxBindingDescriptionParser>(out var registered) ? registered : new MvxBindingDescriptionParser();
            MvxBindingDescription description;
            if (_fullDescription != null)
            {
                description = parser.ParseSingle(_fullDescription) ?? new MvxBindingDescription();
            }
            else if (_sourceDescription != null)
            {
                description = parser.ParseSingle((_targetName ?? "Target") + " " + _sourceDescription) ?? new MvxBindingDescription();
            }
            else
            {
                description = new MvxBindingDescription
                {
                    Source = new MvxPathSourceStepDescription { SourcePropertyPath = _sourcePath ?? string.Empty },
                    Mode = MvxBindingMode.Default
                };
            }

            if (_targetName != null || description.TargetName == null)
            {
                description.TargetName = _targetName ?? DefaultTargetName;
            }

            description.Source ??= new MvxPathSourceStepDescription { SourcePropertyPath = string.Empty };
            if (_converter != null || _converterName != null)
            {
                var converter = _converter;
                if (converter == null && Mvx.TryResolve<IMvxValueConverterLookup>(out var lookup))
                {
                    converter = lookup.Find(_converterName);
                }

                if (converter == null)
                {
                    Mvx.Warning("Value converter '{0}' not found", _converterName);
                }

                description.Source.Converter = converter;
                description.Source.ConverterParameter = _converterParameter;
            }

            if (_hasFallback)
            {
                description.Source.FallbackValue = _fallback;
            }

            if (_hasCommandParameter)
            {
                description.CommandParameter = _commandParameter;
                description.HasCommandParameter = true;
            }

            if (_mode != MvxBindingMode.Default)
            {
                description.Mode = _mode;
            }

            return description;
        }

        protected virtual string DefaultTargetName => "Text";

        public virtual void Apply()
        {
            var context = _bindingContextOwner?.BindingContext;
            if (context == null)
            {
                Mvx.Warning("Fluent binding applied on an owner without a binding context ({0})", _bindingContextOwner?.GetType().Name);
                return;
            }

            var binder = Mvx.TryResolve<IMvxBinder>(out var registered) ? registered : new MvxFromTextBinder();
            var binding = binder.BindSingle(new MvxBindingRequest(context.DataContext, Target, CreateBindingDescription()));
            if (binding != null)
            {
                context.RegisterBindingWithClearKey(_clearBindingKey ?? Target, binding);
            }
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription<TTarget>
        where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
            : base(bindingContextOwner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            SetTargetName(targetPropertyName);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            SetTargetName(MvxPropertyExpressionParser.Parse(targetPropertyPath));
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            SetSourcePath(sourcePropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            SetSourcePath(MvxPropertyExpressionParser.Parse(sourceProperty));
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Described(string sourceDescription)
        {
            SetSourceDescription(sourceDescription);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> SourceDescribed(string sourceDescription) => Described(sourceDescription);

        public MvxFluentBindingDescription<TTarget, TSource> FullyDescribed(string bindingDescription)
        {
            SetFullDescription(bindingDescription);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);

        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);

        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);

        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            SetMode(mode);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            SetConverter(converterName, null, converterParameter);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            SetConverter(null, converter, converterParameter);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter, new()
        {
            SetConverter(null, new TValueConverter(), converterParameter);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback)
        {
            SetFallback(fallback);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            SetCommandParameter(parameter);
            return this;
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription<TTarget>
        where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
            : base(bindingContextOwner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget> For(string targetPropertyName)
        {
            SetTargetName(targetPropertyName);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            SetTargetName(MvxPropertyExpressionParser.Parse(targetPropertyPath));
            return this;
        }

        public MvxFluentBindingDescription<TTarget> To(string sourcePropertyPath)
        {
            SetSourcePath(sourcePropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourceProperty)
        {
            SetSourcePath(MvxPropertyExpressionParser.Parse(sourceProperty));
            return this;
        }

        public MvxFluentBindingDescription<TTarget> Described(string sourceDescription)
        {
            SetSourceDescription(sourceDescription);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> FullyDescribed(string bindingDescription)
        {
            SetFullDescription(bindingDescription);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> TwoWay() => Mode(MvxBindingMode.TwoWay);

        public MvxFluentBindingDescription<TTarget> OneWay() => Mode(MvxBindingMode.OneWay);

        public MvxFluentBindingDescription<TTarget> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);

        public MvxFluentBindingDescription<TTarget> OneTime() => Mode(MvxBindingMode.OneTime);

        public MvxFluentBindingDescription<TTarget> Mode(MvxBindingMode mode)
        {
            SetMode(mode);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithConversion(string converterName, object converterParameter = null)
        {
            SetConverter(converterName, null, converterParameter);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            SetConverter(null, converter, converterParameter);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithFallback(object fallback)
        {
            SetFallback(fallback);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> CommandParameter(object parameter)
        {
            SetCommandParameter(parameter);
            return this;
        }
    }

    /// <summary>
    /// A set of fluent bindings of one owner; nothing binds until Apply.
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IMvxApplicable
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _bindingContextOwner;
        private readonly List<IMvxApplicable> _applicables = new List<IMvxApplicable>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => Bind(_bindingContextOwner);

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_bindingContextOwner, childTarget);
            _applicables.Add(description);
            return description;
        }

        public virtual void Apply()
        {
            foreach (var applicable in _applicables)
            {
                applicable.Apply();
            }

            _applicables.Clear();
        }

        public virtual void ApplyWithClearBindingKey(object clearBindingKey)
        {
            foreach (var applicable in _applicables)
            {
                (applicable as IMvxClearKeyedApplicable)?.SetClearBindingKey(clearBindingKey);
                applicable.Apply();
            }

            _applicables.Clear();
        }
    }

    /// <summary>
    /// Turns x => x.A.B[2].C into "A.B[2].C" (x => x gives "").
    /// </summary>
    public static class MvxPropertyExpressionParser
    {
        public static string Parse(LambdaExpression expression)
        {
            var parts = new List<string>();
            var current = expression.Body;
            while (true)
            {
                switch (current)
                {
                    case UnaryExpression unary when unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked:
                        current = unary.Operand;
                        continue;
                    case MemberExpression member:
                        parts.Insert(0, "." + member.Member.Name);
                        current = member.Expression;
                        continue;
                    case MethodCallExpression call when call.Method.Name == "get_Item" && call.Arguments.Count == 1:
                        parts.Insert(0, "[" + Evaluate(call.Arguments[0]) + "]");
                        current = call.Object;
                        continue;
                    case BinaryExpression binary when binary.NodeType == ExpressionType.ArrayIndex:
                        parts.Insert(0, "[" + Evaluate(binary.Right) + "]");
                        current = binary.Left;
                        continue;
                    case ParameterExpression _:
                    case null:
                        break;
                    default:
                        throw new ArgumentException("Binding expression must be a property path: " + expression);
                }

                break;
            }

            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                builder.Append(part);
            }

            return builder.ToString().TrimStart('.');
        }

        private static string Evaluate(Expression argument)
        {
            var value = argument is ConstantExpression constant
                ? constant.Value
                : Expression.Lambda(argument).Compile().DynamicInvoke();
            return value is string text ? "'" + text + "'" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
