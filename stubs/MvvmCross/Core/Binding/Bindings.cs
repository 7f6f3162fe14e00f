// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings: binding descriptions, the source side (property paths observed through INotifyPropertyChanged, literals, combiners, language texts) and MvxFullBinding.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.WeakSubscription;

namespace MvvmCross.Binding.Bindings
{
    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }

    // The source: a dotted Path ("" is the whole data context), a Literal, a Combiner over InnerSteps, or a LanguageKey (MvxLang).
    public class MvxSourceStepDescription
    {
        public string Path { get; set; } = string.Empty;

        public bool IsLiteral { get; set; }

        public object Literal { get; set; }

        public IMvxValueCombiner Combiner { get; set; }

        public List<MvxSourceStepDescription> InnerSteps { get; } = new List<MvxSourceStepDescription>();

        public string LanguageKey { get; set; }

        public IMvxValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object FallbackValue { get; set; }
    }

    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        public MvxSourceStepDescription Source { get; set; } = new MvxSourceStepDescription();

        public MvxBindingMode Mode { get; set; }

        public override string ToString() => TargetName + " " + (Source.LanguageKey ?? Source.Path);
    }

    // Connects the target binding the registry makes for (target, name) with the source; the mode (the description's, else the target's) sets the directions.
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxBindingMode _mode;
        private IMvxTargetBinding _target;
        private MvxSourceStep _source;
        private object _dataContext;
        private bool _updatingSource;

        public MvxFullBinding(object source, object target, MvxBindingDescription description)
        {
            _description = description;
            _target = Mvx.Resolve<IMvxTargetBindingFactoryRegistry>().CreateBinding(target, description.TargetName);
            _mode = description.Mode != MvxBindingMode.Default ? description.Mode : _target?.DefaultMode ?? MvxBindingMode.OneWay;
            if (_target != null && (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource))
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += OnTargetChanged;
            }

            _source = MvxSourceStep.Create(description.Source);
            _source.TargetType = _target?.TargetType ?? typeof(object);
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.Default)
            {
                _source.Changed += (s, e) => UpdateTarget();
            }

            DataContext = source;
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                if (_source != null)
                {
                    _source.DataContext = value;
                    if (_mode != MvxBindingMode.OneWayToSource)
                    {
                        UpdateTarget();
                    }
                }
            }
        }

        private void UpdateTarget()
        {
            if (_updatingSource || _target == null)
            {
                return;
            }

            MvxMainThreadDispatcher.Current.RequestMainThreadAction(() =>
            {
                try
                {
                    _target?.SetValue(_source.GetValue());
                }
                catch (Exception ex)
                {
                    Mvx.Warning("Binding {0} failed: {1}", _description, ex);
                }
            });
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            _updatingSource = true;
            try
            {
                _source?.SetValue(e.Value);
            }
            catch (Exception ex)
            {
                Mvx.Warning("Updating the source of {0} failed: {1}", _description, ex.Message);
            }
            finally
            {
                _updatingSource = false;
            }
        }

        public void Dispose()
        {
            _target?.Dispose();
            _source?.Dispose();
            _target = null;
            _source = null;
        }
    }

    // Applies the description's converter (Convert towards the target, ConvertBack towards the source) and FallbackValue when the source cannot be read.
    internal abstract class MvxSourceStep : IDisposable
    {
        private object _dataContext;

        protected MvxSourceStep(MvxSourceStepDescription description) => Description = description;

        public event EventHandler Changed;

        public Type TargetType { get; set; } = typeof(object);

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                OnDataContextChanged();
            }
        }

        protected MvxSourceStepDescription Description { get; }

        public static MvxSourceStep Create(MvxSourceStepDescription description)
            => description.LanguageKey != null ? new MvxLanguageSourceStep(description)
                : description.Combiner != null ? new MvxCombinerSourceStep(description)
                : description.IsLiteral ? new MvxLiteralSourceStep(description)
                : new MvxPathSourceStep(description);

        public object GetValue()
        {
            var value = GetSourceValue();
            if (value != MvxBindingConstant.UnsetValue && Description.Converter != null)
            {
                try
                {
                    value = Description.Converter.Convert(value, TargetType, Description.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                catch (Exception ex)
                {
                    if (!(ex is NotImplementedException))
                    {
                        Mvx.Warning("Converter {0} failed: {1}", Description.Converter.GetType().Name, ex);
                    }

                    value = MvxBindingConstant.UnsetValue;
                }
            }

            return value == MvxBindingConstant.UnsetValue ? Description.FallbackValue ?? value : value;
        }

        public void SetValue(object value)
        {
            try
            {
                // This stub passes typeof(object) as ConvertBack's target type, unlike MvvmCross,
                // which passes the type of the source property.
                value = Description.Converter == null ? value : Description.Converter.ConvertBack(value, typeof(object), Description.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            catch (NotImplementedException)
            {
                return;
            }

            if (value != MvxBindingConstant.UnsetValue)
            {
                SetSourceValue(value);
            }
        }

        public virtual void Dispose() => Changed = null;

        protected abstract object GetSourceValue();

        protected virtual void SetSourceValue(object value)
        {
        }

        protected virtual void OnDataContextChanged()
        {
        }

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    internal class MvxLiteralSourceStep : MvxSourceStep
    {
        public MvxLiteralSourceStep(MvxSourceStepDescription description)
            : base(description)
        {
        }

        protected override object GetSourceValue() => Description.Literal;
    }

    // Every object along the path is observed; a change re-walks the path, re-subscribes and reports. A null on the way reads as UnsetValue.
    internal class MvxPathSourceStep : MvxSourceStep
    {
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        private bool _warned;

        /// <summary>
        /// Tokens come only from splitting on dots, so this stub has no indexer tokens: "Items[0]"
        /// is looked up as a property name, is not found and reads as UnsetValue. MvvmCross parses
        /// indexers in paths.
        /// </summary>
        public MvxPathSourceStep(MvxSourceStepDescription description)
            : base(description) => Tokens = description.Path.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        protected string[] Tokens { get; set; }

        protected override void OnDataContextChanged()
        {
            _subscriptions.ForEach(s => s.Dispose());
            _subscriptions.Clear();
            var current = DataContext;
            for (var i = 0; i < Tokens.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged inpc)
                {
                    _subscriptions.Add(MvxWeakEventSubscription.WeakSubscribe(inpc, OnPropertyChanged));
                }

                current = Read(current, Tokens[i]);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var current = DataContext;
            for (var i = 0; i < Tokens.Length && current != null && !string.IsNullOrEmpty(e.PropertyName); i++)
            {
                if (ReferenceEquals(current, sender))
                {
                    if (Tokens[i] != e.PropertyName)
                    {
                        return;
                    }

                    break;
                }

                current = Read(current, Tokens[i]);
            }

            OnDataContextChanged();
            OnChanged();
        }

        protected override object GetSourceValue()
        {
            var current = DataContext ?? MvxBindingConstant.UnsetValue;
            foreach (var token in Tokens)
            {
                current = current == MvxBindingConstant.UnsetValue || current == null ? MvxBindingConstant.UnsetValue : Read(current, token);
            }

            return current;
        }

        protected override void SetSourceValue(object value)
        {
            var current = DataContext;
            for (var i = 0; i < Tokens.Length - 1 && current != null; i++)
            {
                current = Read(current, Tokens[i]);
            }

            var property = current == null || current == MvxBindingConstant.UnsetValue || Tokens.Length == 0 ? null
                : MvxTargetBindingFactoryRegistry.FindProperty(current.GetType(), Tokens[^1]);
            if (property?.SetMethod?.IsPublic == true)
            {
                property.SetValue(current, ExtensionMethods.MvxEnumerableExtensions.MakeSafeValue(property.PropertyType, value));
            }
        }

        private object Read(object source, string name)
        {
            if (source == MvxBindingConstant.UnsetValue)
            {
                return source;
            }

            var property = MvxTargetBindingFactoryRegistry.FindProperty(source.GetType(), name);
            if (property == null && !_warned)
            {
                _warned = true;
                Mvx.Warning("Binding source property '{0}' not found on {1}", name, source.GetType().Name);
            }

            return property == null ? MvxBindingConstant.UnsetValue : property.GetValue(source);
        }

        public override void Dispose()
        {
            _subscriptions.ForEach(s => s.Dispose());
            base.Dispose();
        }
    }

    internal class MvxCombinerSourceStep : MvxSourceStep
    {
        private readonly List<MvxSourceStep> _inner;

        public MvxCombinerSourceStep(MvxSourceStepDescription description)
            : base(description)
        {
            _inner = description.InnerSteps.Select(Create).ToList();
            _inner.ForEach(s => s.Changed += (o, e) => OnChanged());
        }

        protected override void OnDataContextChanged() => _inner.ForEach(s => s.DataContext = DataContext);

        protected override object GetSourceValue()
        {
            var values = _inner.Select(s => s.GetValue()).ToList();
            // If any input is UnsetValue, this stub returns UnsetValue without calling the
            // combiner. MvvmCross instead hands the combiner its inner source steps and lets it
            // decide.
            return !values.Contains(MvxBindingConstant.UnsetValue) && Description.Combiner.TryGetValue(values, out var value) ? value : MvxBindingConstant.UnsetValue;
        }

        public override void Dispose()
        {
            _inner.ForEach(s => s.Dispose());
            base.Dispose();
        }
    }

    // The data context's TextSource or Language property when it has one, else the registered IMvxLanguageBinder; the Language converter makes the text.
    internal class MvxLanguageSourceStep : MvxPathSourceStep
    {
        public MvxLanguageSourceStep(MvxSourceStepDescription description)
            : base(description)
        {
        }

        protected override void OnDataContextChanged()
        {
            var type = DataContext?.GetType();
            Tokens = new[] { "TextSource", "Language" }.Where(n => type != null && MvxTargetBindingFactoryRegistry.FindProperty(type, n) != null).Take(1).ToArray();
            base.OnDataContextChanged();
        }

        protected override object GetSourceValue()
        {
            var value = Tokens.Length == 0 ? null : base.GetSourceValue();
            return value is IMvxLanguageBinder || value is IMvxTextProvider ? value : Mvx.TryResolve<IMvxLanguageBinder>(out var binder) ? binder : null;
        }
    }
}
