// Stand-in for MvvmCross 5's MvvmCross.Binding.Droid.BindingContext (MvvmCross.Binding.Droid): the Android binding context that binding-inflates layouts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater layoutInflater) => LayoutInflater = layoutInflater;

        public LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToParent);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToParent)
        {
            var inflater = MvxLayoutInflater.EnsureBinding(LayoutInflaterHolder?.LayoutInflater, _droidContext ?? viewGroup?.Context);
            var factory = Mvx.Resolve<IMvxLayoutInflaterHolderFactoryFactory>().Create(DataContext);
            View view;
            MvxAndroidBindingContextHelpers.Push(this, factory);
            try
            {
                view = inflater.Inflate(resourceId, viewGroup, attachToParent);
            }
            finally
            {
                MvxAndroidBindingContextHelpers.Pop();
            }

            foreach (var pair in factory.CreatedBindings)
            {
                RegisterBinding(pair.Key, pair.Value);
            }

            return view;
        }
    }

    // The BindingInflate calls under way, innermost on top, each with the factory that binds the views it creates.
    public static class MvxAndroidBindingContextHelpers
    {
        private static readonly Stack<KeyValuePair<IMvxAndroidBindingContext, IMvxLayoutInflaterHolderFactory>> Inflating =
            new Stack<KeyValuePair<IMvxAndroidBindingContext, IMvxLayoutInflaterHolderFactory>>();

        public static IMvxAndroidBindingContext Current() => Inflating.Count == 0 ? null : Inflating.Peek().Key;

        public static IMvxLayoutInflaterHolderFactory CurrentFactory() => Inflating.Count == 0 ? null : Inflating.Peek().Value;

        internal static void Push(IMvxAndroidBindingContext context, IMvxLayoutInflaterHolderFactory factory) => Inflating.Push(new KeyValuePair<IMvxAndroidBindingContext, IMvxLayoutInflaterHolderFactory>(context, factory));

        internal static void Pop() => Inflating.Pop();
    }
}
