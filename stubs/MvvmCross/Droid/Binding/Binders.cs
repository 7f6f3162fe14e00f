// Stand-in for MvvmCross 5's MvvmCross.Binding.Droid.Binders (MvvmCross.Binding.Droid): applies a view's MvxBind / MvxLang attributes when it is inflated.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Droid.Binders
{
    public interface IMvxLayoutInflaterHolderFactory
    {
        IList<KeyValuePair<object, IMvxUpdateableBinding>> CreatedBindings { get; }

        View BindCreatedView(View view, Context context, IAttributeSet attrs);
    }

    public interface IMvxLayoutInflaterHolderFactoryFactory
    {
        IMvxLayoutInflaterHolderFactory Create(object bindingSource);
    }

    public class MvxLayoutInflaterFactoryFactory : IMvxLayoutInflaterHolderFactoryFactory
    {
        public IMvxLayoutInflaterHolderFactory Create(object bindingSource) => new MvxBindingLayoutInflaterFactory(bindingSource);
    }

    public class MvxBindingLayoutInflaterFactory : IMvxLayoutInflaterHolderFactory
    {
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        private readonly object _source;
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _createdBindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();

        public MvxBindingLayoutInflaterFactory(object source) => _source = source;

        public IList<KeyValuePair<object, IMvxUpdateableBinding>> CreatedBindings => _createdBindings;

        public virtual View BindCreatedView(View view, Context context, IAttributeSet attrs)
        {
            if (view == null || attrs == null)
            {
                return view;
            }

            // The attributes are read by name from the res-auto namespace. MvvmCross instead reads
            // MvxBind and MvxLang through its styleable resource ids, using
            // ObtainStyledAttributes.
            var bindText = attrs.GetAttributeValue(AppNamespace, "MvxBind");
            var langText = attrs.GetAttributeValue(AppNamespace, "MvxLang");
            if (string.IsNullOrEmpty(bindText) && string.IsNullOrEmpty(langText))
            {
                return view;
            }

            var binder = Mvx.Resolve<IMvxBinder>();
            if (!string.IsNullOrEmpty(bindText))
            {
                Store(view, binder.Bind(_source, view, bindText));
            }

            if (!string.IsNullOrEmpty(langText))
            {
                Store(view, binder.LanguageBind(_source, view, langText));
            }

            return view;
        }

        private void Store(View view, IEnumerable<IMvxUpdateableBinding> bindings)
        {
            if (bindings == null)
            {
                return;
            }

            foreach (var binding in bindings)
            {
                _createdBindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(view, binding));
            }
        }
    }
}
