/*
 * Shows a list whose first row can be a header object with its own layout, followed by the bound
 * items, each tappable to run a supplied command. SetItemsSource puts the header at index 0,
 * GetBindableView tells header from item by reference to choose the layout and wire clicks, and
 * IsEnabled keeps that first row untappable. The header must stay the same object across these
 * calls, since every comparison is by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace AppCoreUI.Droid.Adapters
{
    public class HeaderListAdapter : MvxAdapter
    {
        private readonly int _itemLayoutId;
        private readonly int _headerLayoutId;
        private readonly int _pressedBackgroundViewId;
        private readonly Color _unpressedBackgroundColor;
        private readonly ICommand _itemClickCommand;
        private readonly object _headerDataContext;
        
        public HeaderListAdapter(Context context, IMvxAndroidBindingContext bindingContext, int itemLayoutId, int pressedBackgroundViewId, Color unpressedBackgroundColor, int headerLayoutId, object headerDataContext, ICommand itemClickCommand) : base(context, bindingContext)
        {
            _itemLayoutId = itemLayoutId;
            _headerLayoutId = headerLayoutId;
            _pressedBackgroundViewId = pressedBackgroundViewId;
            _unpressedBackgroundColor = unpressedBackgroundColor;
            _headerDataContext = headerDataContext;
            _itemClickCommand = itemClickCommand;
        }

        public override bool AreAllItemsEnabled()
        {
            // Returning false makes the list view ask IsEnabled per position, which is how the
            // header row gets disabled.
            return false;
        }

        public override bool IsEnabled(int position)
        {
            // When a header row is inserted, position 0 is the header and cannot be tapped.
            if (position == 0 && _headerLayoutId != 0 && _headerDataContext != null)
                return false;
            
            return base.IsEnabled(position);
        }

        protected override void SetItemsSource(IEnumerable value)
        {
            // Null, or a source not castable to IEnumerable<object>, leaves only the header, if
            // any.
            var items = (value as IEnumerable<object>) ?? Array.Empty<object>();
            
            var newList = new List<object>();

            // Adding the header first puts it at position 0, matching IsEnabled; for items A and B
            // with header H the list is H, A, B.
            if (_headerDataContext != null)
            {
                newList.Add(_headerDataContext);
            }
            
            newList.AddRange(items);

            base.SetItemsSource(newList);
        }

        protected override View GetBindableView(View convertView, object dataContext, int templateId)
        {
            var layout = _itemLayoutId;
            if (dataContext == _headerDataContext)
            {
                layout = _headerLayoutId;
            }
            
            var view = base.GetBindableView(convertView, dataContext, layout);
                
            // Only item rows get the click handler and the pressed-state background; the header
            // stays inert.
            if (dataContext != _headerDataContext)
            {
                // Detach before attaching so a recycled view keeps a single handler.
                view.Click -= ViewClicked;
                view.Click += ViewClicked;
                
                var pressedBackgroundView = view.FindViewById(_pressedBackgroundViewId);
                // Item layouts without the pressed-background view are left as they are.
                if (pressedBackgroundView != null)
                {
                    pressedBackgroundView.AddPressedBackgroundState((int)_unpressedBackgroundColor);
                }
            }

            return view;
        }

        private void ViewClicked(object sender, System.EventArgs eventArgs)
        {
            var dataContext = ((MvxBaseListItemView)sender).DataContext;
            _itemClickCommand.Execute(dataContext);
        }
    }
}
