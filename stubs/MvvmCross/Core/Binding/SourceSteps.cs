// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings.SourceSteps: the source side of a binding (property paths observed through INotifyPropertyChanged, literals, combiners, language texts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.WeakSubscription;

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    public interface IMvxSourceStep : IDisposable
    {
        Type TargetType { get; set; }

        Type SourceType { get; }

        object DataContext { get; set; }

        event EventHandler Changed;

        object GetValue();

        void SetValue(object value);
    }

    public interface IMvxSourceStepFactory
    {
        IMvxSourceStep Create(MvxSourceStepDescription description);
    }

    public class MvxSourceStepFactory : IMvxSourceStepFactory
    {
        public virtual IMvxSourceStep Create(MvxSourceStepDescription description)
        {
            switch (description)
            {
                case MvxLanguageSourceStepDescription language:
                    return new MvxLanguageSourceStep(language);
                case MvxPathSourceStepDescription path:
                    return new MvxPathSourceStep(path);
                case MvxLiteralSourceStepDescription literal:
                    return new MvxLiteralSourceStep(literal);
                case MvxCombinerSourceStepDescription combiner:
                    return new MvxCombinerSourceStep(combiner, this);
                default:
                    throw new ArgumentException("Unknown source step description " + description?.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Base step: applies the description's converter (Convert on the way to the target, ConvertBack on the way to the
    /// source) and falls back to FallbackValue when the source cannot be read.
    /// </summary>
    public abstract class MvxSourceStep : IMvxSourceStep
    {
        private object _dataContext;

        protected MvxSourceStep(MvxSourceStepDescription description)
        {
            Description = description;
        }

        protected MvxSourceStepDescription Description { get; }

        public Type TargetType { get; set; } = typeof(object);

        public virtual Type SourceType => typeof(object);

        public event EventHandler Changed;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                OnDataContextChanged();
            }
        }

        protected virtual void OnDataContextChanged()
        {
        }

        protected void SendSourcePropertyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public object GetValue()
        {
            var value = GetSourceValue();
            if (value == MvxBindingConstant.UnsetValue)
            {
                return Description.FallbackValue ?? MvxBindingConstant.UnsetValue;
            }

            if (Description.Converter == null)
            {
                return value;
            }

            try
            {
                value = Description.Converter.Convert(value, TargetType, Description.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            catch (NotImplementedException)
            {
                value = MvxBindingConstant.UnsetValue;
            }
            catch (Exception ex)
            {
                Mvx.Warning("Converter {0} failed on {1}: {2}", Description.Converter.GetType().Name, Description, ex);
                value = MvxBindingConstant.UnsetValue;
            }

            if (value == MvxBindingConstant.UnsetValue)
            {
                return Description.FallbackValue ?? MvxBindingConstant.UnsetValue;
            }

            return value;
        }

        public void SetValue(object value)
        {
            if (Description.Converter != null)
            {
                try
                {
                    value = Description.Converter.ConvertBack(value, SourceType, Description.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                catch (NotImplementedException)
                {
                    return;
                }

                if (value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
                {
                    return;
                }
            }

            SetSourceValue(value);
        }

        protected abstract object GetSourceValue();

        protected virtual void SetSourceValue(object value)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            Changed = null;
        }
    }

    public class MvxLiteralSourceStep : MvxSourceStep
    {
        public MvxLiteralSourceStep(MvxLiteralSourceStepDescription description)
            : base(description)
        {
        }

        public override Type SourceType => ((MvxLiteralSourceStepDescription)Description).Literal?.GetType() ?? typeof(object);

        protected override object GetSourceValue() => ((MvxLiteralSourceStepDescription)Description).Literal;
    }

    /// <summary>
    /// A property path from the data context. Every object along the path is observed (PropertyChanged, and
    /// CollectionChanged before an indexer); a change re-walks the path and re-subscribes.
    /// </summary>
    public class MvxPathSourceStep : MvxSourceStep
    {
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        private List<MvxPathToken> _tokens;
        private Type _lastType = typeof(object);
        private bool _warnedMissing;

        public MvxPathSourceStep(MvxPathSourceStepDescription description)
            : base(description)
        {
            _tokens = MvxPathToken.Parse(description.SourcePropertyPath);
        }

        protected void SetPath(string path)
        {
            _tokens = MvxPathToken.Parse(path);
        }

        public override Type SourceType => _lastType;

        protected override void OnDataContextChanged()
        {
            Resubscribe();
        }

        private void Resubscribe()
        {
            ClearSubscriptions();
            var current = DataContext;
            for (var i = 0; i < _tokens.Count && current != null; i++)
            {
                var token = _tokens[i];
                if (current is INotifyPropertyChanged inpc)
                {
                    _subscriptions.Add(inpc.WeakSubscribe(OnPropertyChanged));
                }

                if (token.IsIndexer && current is INotifyCollectionChanged incc)
                {
                    _subscriptions.Add(incc.WeakSubscribe(OnCollectionChanged));
                }

                if (!token.TryGet(current, out current))
                {
                    break;
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;
            if (!string.IsNullOrEmpty(name))
            {
                var index = IndexOfObserved(sender);
                if (index >= 0 && !_tokens[index].Matches(name))
                {
                    return;
                }
            }

            Resubscribe();
            SendSourcePropertyChanged();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Resubscribe();
            SendSourcePropertyChanged();
        }

        private int IndexOfObserved(object sender)
        {
            var current = DataContext;
            for (var i = 0; i < _tokens.Count && current != null; i++)
            {
                if (ReferenceEquals(current, sender))
                {
                    return i;
                }

                if (!_tokens[i].TryGet(current, out current))
                {
                    break;
                }
            }

            return -1;
        }

        protected override object GetSourceValue()
        {
            var current = DataContext;
            if (_tokens.Count == 0)
            {
                _lastType = current?.GetType() ?? typeof(object);
                return current ?? MvxBindingConstant.UnsetValue;
            }

            foreach (var token in _tokens)
            {
                if (current == null)
                {
                    return MvxBindingConstant.UnsetValue;
                }

                if (!token.TryGet(current, out var next, out var type))
                {
                    if (!token.IsIndexer && !_warnedMissing)
                    {
                        _warnedMissing = true;
                        Mvx.Warning("Binding source property '{0}' not found on {1}", token.PropertyName, current.GetType().Name);
                    }

                    return MvxBindingConstant.UnsetValue;
                }

                _lastType = type;
                current = next;
            }

            return current;
        }

        protected override void SetSourceValue(object value)
        {
            if (_tokens.Count == 0)
            {
                return;
            }

            var current = DataContext;
            for (var i = 0; i < _tokens.Count - 1; i++)
            {
                if (current == null || !_tokens[i].TryGet(current, out current))
                {
                    return;
                }
            }

            if (current != null)
            {
                _tokens[_tokens.Count - 1].TrySet(current, value);
            }
        }

        private void ClearSubscriptions()
        {
            foreach (var subscription in _subscriptions)
            {
                subscription.Dispose();
            }

            _subscriptions.Clear();
        }

        protected override void Dispose(bool isDisposing)
        {
            ClearSubscriptions();
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// One step of a source path: a property name or an indexer key.
    /// </summary>
    public class MvxPathToken
    {
        private MvxPathToken(string propertyName, object indexKey, bool isIndexer)
        {
            PropertyName = propertyName;
            IndexKey = indexKey;
            IsIndexer = isIndexer;
        }

        public string PropertyName { get; }

        public object IndexKey { get; }

        public bool IsIndexer { get; }

        public bool Matches(string changedPropertyName)
            => IsIndexer ? changedPropertyName == "Item[]" || changedPropertyName == "Item" || changedPropertyName == "Count" : changedPropertyName == PropertyName;

        public static List<MvxPathToken> Parse(string path)
        {
            var tokens = new List<MvxPathToken>();
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".")
            {
                return tokens;
            }

            var text = path.Trim();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (c == '.' || char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }

                if (c == '[')
                {
                    var end = text.IndexOf(']', i);
                    if (end < 0)
                    {
                        end = text.Length;
                    }

                    var keyText = text.Substring(i + 1, end - i - 1).Trim();
                    object key;
                    if (keyText.Length >= 2 && (keyText[0] == '\'' || keyText[0] == '"') && keyText[keyText.Length - 1] == keyText[0])
                    {
                        key = keyText.Substring(1, keyText.Length - 2);
                    }
                    else if (int.TryParse(keyText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                    {
                        key = number;
                    }
                    else
                    {
                        key = keyText;
                    }

                    tokens.Add(new MvxPathToken(null, key, true));
                    i = end + 1;
                    continue;
                }

                var start = i;
                while (i < text.Length && text[i] != '.' && text[i] != '[')
                {
                    i++;
                }

                tokens.Add(new MvxPathToken(text.Substring(start, i - start).Trim(), null, false));
            }

            return tokens;
        }

        public bool TryGet(object source, out object value) => TryGet(source, out value, out _);

        public bool TryGet(object source, out object value, out Type valueType)
        {
            value = null;
            valueType = typeof(object);
            if (source == null)
            {
                return false;
            }

            try
            {
                if (!IsIndexer)
                {
                    var property = MvxTargetBindingFactoryRegistry.FindProperty(source.GetType(), PropertyName);
                    if (property == null || !property.CanRead)
                    {
                        return false;
                    }

                    valueType = property.PropertyType;
                    value = property.GetValue(source);
                    return true;
                }

                if (source is IList list && IndexKey is int index)
                {
                    if (index < 0 || index >= list.Count)
                    {
                        return false;
                    }

                    value = list[index];
                    valueType = value?.GetType() ?? typeof(object);
                    return true;
                }

                var indexer = FindIndexer(source.GetType(), out var keyType);
                if (indexer == null)
                {
                    if (source is IEnumerable enumerable && IndexKey is int position)
                    {
                        value = enumerable.ElementAt(position);
                        return true;
                    }

                    return false;
                }

                var key = keyType.MakeSafeValue(IndexKey);
                if (source is IDictionary dictionary && !dictionary.Contains(key))
                {
                    return false;
                }

                valueType = indexer.PropertyType;
                value = indexer.GetValue(source, new[] { key });
                return true;
            }
            catch (TargetInvocationException ex) when (ex.InnerException is KeyNotFoundException || ex.InnerException is ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        public bool TrySet(object source, object value)
        {
            try
            {
                if (!IsIndexer)
                {
                    var property = MvxTargetBindingFactoryRegistry.FindProperty(source.GetType(), PropertyName);
                    if (property == null || !property.CanWrite || property.SetMethod == null || !property.SetMethod.IsPublic)
                    {
                        return false;
                    }

                    property.SetValue(source, property.PropertyType.MakeSafeValue(value));
                    return true;
                }

                var indexer = FindIndexer(source.GetType(), out var keyType);
                if (indexer == null || !indexer.CanWrite)
                {
                    return false;
                }

                indexer.SetValue(source, indexer.PropertyType.MakeSafeValue(value), new[] { keyType.MakeSafeValue(IndexKey) });
                return true;
            }
            catch (Exception ex)
            {
                Mvx.Warning("Setting source {0} failed: {1}", PropertyName ?? "[" + IndexKey + "]", ex.Message);
                return false;
            }
        }

        private PropertyInfo FindIndexer(Type type, out Type keyType)
        {
            PropertyInfo fallback = null;
            keyType = typeof(object);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var parameters = property.GetIndexParameters();
                if (parameters.Length != 1)
                {
                    continue;
                }

                var parameterType = parameters[0].ParameterType;
                if (IndexKey is int && parameterType == typeof(int) || IndexKey is string && parameterType == typeof(string))
                {
                    keyType = parameterType;
                    return property;
                }

                fallback ??= property;
                if (fallback == property)
                {
                    keyType = parameterType;
                }
            }

            return fallback;
        }
    }

    /// <summary>
    /// Combines the values of inner steps through an IMvxValueCombiner; any inner change re-evaluates it.
    /// </summary>
    public class MvxCombinerSourceStep : MvxSourceStep
    {
        private readonly List<IMvxSourceStep> _subSteps;

        public MvxCombinerSourceStep(MvxCombinerSourceStepDescription description, IMvxSourceStepFactory factory)
            : base(description)
        {
            _subSteps = description.InnerSteps.Select(factory.Create).ToList();
            foreach (var step in _subSteps)
            {
                step.Changed += OnSubStepChanged;
            }
        }

        private MvxCombinerSourceStepDescription CombinerDescription => (MvxCombinerSourceStepDescription)Description;

        public override Type SourceType => CombinerDescription.Combiner.SourceType(_subSteps);

        protected override void OnDataContextChanged()
        {
            var targetTypes = CombinerDescription.Combiner.SubStepTargetTypes(_subSteps, TargetType)?.ToList();
            for (var i = 0; i < _subSteps.Count; i++)
            {
                if (targetTypes != null && i < targetTypes.Count && targetTypes[i] != null)
                {
                    _subSteps[i].TargetType = targetTypes[i];
                }

                _subSteps[i].DataContext = DataContext;
            }
        }

        private void OnSubStepChanged(object sender, EventArgs e) => SendSourcePropertyChanged();

        protected override object GetSourceValue()
            => CombinerDescription.Combiner.TryGetValue(_subSteps, out var value) ? value : MvxBindingConstant.UnsetValue;

        protected override void SetSourceValue(object value) => CombinerDescription.Combiner.SetValue(_subSteps, value);

        protected override void Dispose(bool isDisposing)
        {
            foreach (var step in _subSteps)
            {
                step.Changed -= OnSubStepChanged;
                step.Dispose();
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Source of an MvxLang binding: the data context's TextSource or Language property (observed), else the
    /// registered IMvxLanguageBinder.
    /// </summary>
    public class MvxLanguageSourceStep : MvxPathSourceStep
    {
        private bool _useRegisteredBinder;

        public MvxLanguageSourceStep(MvxLanguageSourceStepDescription description)
            : base(new MvxPathSourceStepDescription
            {
                Converter = description.Converter,
                ConverterParameter = description.ConverterParameter,
                FallbackValue = description.FallbackValue
            })
        {
        }

        protected override void OnDataContextChanged()
        {
            var type = DataContext?.GetType();
            _useRegisteredBinder = false;
            if (type != null && MvxTargetBindingFactoryRegistry.FindProperty(type, "TextSource") != null)
            {
                SetPath("TextSource");
            }
            else if (type != null && MvxTargetBindingFactoryRegistry.FindProperty(type, "Language") is PropertyInfo language
                     && (typeof(IMvxLanguageBinder).IsAssignableFrom(language.PropertyType) || typeof(IMvxTextProvider).IsAssignableFrom(language.PropertyType)))
            {
                SetPath("Language");
            }
            else
            {
                _useRegisteredBinder = true;
            }

            base.OnDataContextChanged();
        }

        protected override object GetSourceValue()
        {
            if (_useRegisteredBinder)
            {
                return Mvx.TryResolve<IMvxLanguageBinder>(out var binder) ? binder : (object)null;
            }

            var value = base.GetSourceValue();
            if (value == null || value == MvxBindingConstant.UnsetValue)
            {
                return Mvx.TryResolve<IMvxLanguageBinder>(out var binder) ? binder : (object)null;
            }

            return value;
        }
    }
}
