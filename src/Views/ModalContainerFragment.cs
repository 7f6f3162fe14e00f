/*
 * Hosts a modal's child fragments under one animated toolbar and keeps that toolbar in step with
 * the child back stack. While resumed, it listens to child fragment lifecycle events and gives
 * each FragmentBase child delegates that call back into UpdateTitle and the toolbar's ADA focus.
 * UpdateTitle shows the back arrow only when the child back stack holds more than one entry. At
 * exactly one entry it retitles the close item. The close item runs ClearModalStackCommand, and
 * back navigation goes to the activity.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AppCoreUI.DroidResources;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Core.ViewModels;
using Android.App;

namespace AppCoreUI.Droid.Views
{
    public class ModalContainerFragment : OloFragmentBase
    {
        /// <summary>
        /// Back-stack count the toolbar logic compares against: a count of 2 or more shows the back
        /// arrow, and exactly 1 retitles the close item.
        /// </summary>
        const int HasBackStackThreshold = 1;

		OloFragmentLifecycleCallbacks _lifecycleCallbacks;
        Controls.OloToolbar _toolbar;
		Android.Graphics.Drawables.Drawable _backArrow;
        string _backArrowContentDescription;

		public IAnimatedToolbar Toolbar { get { return _toolbar; } }

		protected override int LayoutId => Resource.Layout.ModalContainerFragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
			// Created once per fragment so that OnPause unregisters the same instance that
			// OnResume registered.
			_lifecycleCallbacks = new OloFragmentLifecycleCallbacks();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
			_toolbar = view.FindViewById<Controls.OloToolbar>(Resource.Id.Toolbar);
			// Mutate gives this drawable its own state, so the tint below does not change other
			// users of the same resource.
			_backArrow = Resources.GetDrawable(Resource.Drawable.arrow_back).Mutate();
            _backArrow.SetLegacyTint(Activity.GetThemeColor(Resource.Attribute.olo_color_header_text));
			_backArrowContentDescription = GetLanguage("Home_Ada_Back");

			// Needs _toolbar, so it must run after the FindViewById above.
			InflateMenu();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.CloseModal)
            {
                // With a null ViewModel nothing runs, but the item still counts as handled.
                ViewModel?.ClearModalStackCommand.Execute();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();
			// Handlers and lifecycle callbacks are attached only while resumed and detached in
			// OnPause; children created before this resume get the title delegates below.
			_lifecycleCallbacks.FragmentCreated += OnFragmentCreated;
			_lifecycleCallbacks.FragmentDestroyed += OnFragmentDestroyed;
			_toolbar.AnimatedNavigationClick += OnBackPressed;
            _toolbar.MenuItemClick += OnMenuItemClicked;
			// Passing false limits the callbacks to direct children of this fragment; nested
			// fragments are not seen.
			ChildFragmentManager.RegisterFragmentLifecycleCallbacks(_lifecycleCallbacks, false);
			// Children that already exist raise no created event on registration, so they are
			// wired by hand here.
			foreach (var child in ChildFragmentManager.Fragments)
			{
				OnFragmentCreated(ChildFragmentManager, new OloFragmentLifecycleCallbacks.FragmentEventArgs(child));
			}
        }

        public override void OnPause()
        {
			// Unregistered before the handlers are removed, so no lifecycle event arrives while
			// the fields are half detached.
			ChildFragmentManager.UnregisterFragmentLifecycleCallbacks(_lifecycleCallbacks);
			_lifecycleCallbacks.FragmentCreated -= OnFragmentCreated;
			_lifecycleCallbacks.FragmentDestroyed -= OnFragmentDestroyed;
			_toolbar.AnimatedNavigationClick -= OnBackPressed;
            _toolbar.MenuItemClick -= OnMenuItemClicked;
            base.OnPause();
        }

        void UpdateCloseIcon() 
		{
            // Only a count of exactly 1 changes the close item; a count of 0 or 2 leaves its title
            // unchanged.
            if (ChildFragmentManager.BackStackEntryCount != HasBackStackThreshold)
            {
                return;
            }
            // The current toolbar title is passed to the localized cancel string, so UpdateTitle
            // must have set it first.
            _toolbar.Menu.FindItem(Resource.Id.CloseModal).SetTitle(GetLanguage("Modal_Popup_Cancel", _toolbar.Title));
        }

        void InflateMenu()
        {
            _toolbar.InflateMenu(Resource.Menu.ModalDialog);

			var drawableForMenuItem = Resources.GetDrawable(Resource.Drawable.close);

			_toolbar.Menu.SetTintedIconToMenuItem(Resource.Id.CloseModal, drawableForMenuItem, Activity);
        }

        void UpdateTitle(string title)
        {
			// Children can call this through their delegate before OnViewCreated has assigned the
			// toolbar.
			if (_toolbar == null)
			{
				return;
			}

			var hasBackStack = ChildFragmentManager.BackStackEntryCount > HasBackStackThreshold;

			// Example: at count 1 the icon and description are null, and at count 2 both are set.
			_toolbar.TransitionTo(title, 
							      hasBackStack ? _backArrow : null,
							      hasBackStack ? _backArrowContentDescription : null);
        
			// Runs after TransitionTo, so the close label uses the new title.
			UpdateCloseIcon();
		}

		void OnBackPressed(object sender, EventArgs e)
		{
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Toolbar menu clicks arrive here and not through OnOptionsItemSelected, so the close
        /// handling is repeated.
        /// </summary>
        void OnMenuItemClicked(object sender, Android.Support.V7.Widget.Toolbar.MenuItemClickEventArgs e) 
        {
            if (e.Item.ItemId == Resource.Id.CloseModal)
            {
                ViewModel?.ClearModalStackCommand.Execute();
            }
        }

		void OnFragmentCreated(object sender, OloFragmentLifecycleCallbacks.FragmentEventArgs e)
		{
			if (e.Fragment is FragmentBase fragmentBase)
			{
				fragmentBase.UpdateTitleDelegate = UpdateTitle;
                // The lambda reads _toolbar when it runs, not when the delegate is assigned.
                fragmentBase.SetAdaFocusOnTitleDelegate = new SetAdaFocusOnTitleDelegate(() => _toolbar.SetAdaFocusOnTitle());
            }
		}

		void OnFragmentDestroyed(object sender, OloFragmentLifecycleCallbacks.FragmentEventArgs e)
		{
			if (e.Fragment is FragmentBase fragmentBase)
			{
				// Cleared so that a destroyed child keeps no delegate that points back into this
				// container.
				fragmentBase.UpdateTitleDelegate = null;
                fragmentBase.SetAdaFocusOnTitleDelegate = null;
            }
		}
	}
}
