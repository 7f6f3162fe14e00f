// Stand-in for MvvmCross 5's MvxLayoutInflater and MvxContextWrapper (MvvmCross.Binding.Droid.Views): an inflater that binds each view it creates.
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;

namespace MvvmCross.Binding.Droid.Views
{
    // Hands every view it creates to the factory of the running BindingInflate, if any.
    public class MvxLayoutInflater : LayoutInflater
    {
        public MvxLayoutInflater(Context context) : base(context) { }

        public MvxLayoutInflater(LayoutInflater original, Context newContext) : base(original, newContext) { }

        public static LayoutInflater EnsureBinding(LayoutInflater inflater, Context context)
        {
            if (inflater is MvxLayoutInflater)
            {
                return inflater;
            }

            return inflater != null ? new MvxLayoutInflater(inflater, inflater.Context) : new MvxLayoutInflater(context);
        }

        public override LayoutInflater CloneInContext(Context newContext) => new MvxLayoutInflater(this, newContext);

        /// <summary>
        /// Android calls this only for dotless tags that no inflater factory handled, so this stub
        /// never binds views named by a full class name, unlike MvvmCross, which binds such custom
        /// views too.
        /// </summary>
        protected override View OnCreateView(View parent, string name, IAttributeSet attrs)
        {
            var view = base.OnCreateView(parent, name, attrs);
            var factory = MvxAndroidBindingContextHelpers.CurrentFactory();
            return factory == null || view == null ? view : factory.BindCreatedView(view, view.Context ?? Context, attrs);
        }
    }

    // A context whose layout inflater binds, so Activity.LayoutInflater and the fragments' inflaters bind too.
    public class MvxContextWrapper : ContextWrapper
    {
        private readonly IMvxBindingContextOwner _bindingContextOwner;
        private LayoutInflater _inflater;

        protected MvxContextWrapper(Context context, IMvxBindingContextOwner bindingContextOwner)
            : base(context)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public static ContextWrapper Wrap(Context @base, IMvxBindingContextOwner bindingContextOwner) => new MvxContextWrapper(@base, bindingContextOwner);

        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                if (_inflater == null)
                {
                    var original = (LayoutInflater)BaseContext.GetSystemService(name);
                    _inflater = original != null ? new MvxLayoutInflater(original, this) : new MvxLayoutInflater(this);
                }

                return _inflater;
            }

            return base.GetSystemService(name);
        }
    }
}
