/*
 * Shows a restaurant's opening hours, with one toggle per calendar type (business, delivery,
 * curbside, drive-thru, dine-in), and lists the days and hours of the selected one. OnViewCreated
 * wraps each toggle's container, label and indicator in a CalendarToggleHolder keyed by type.
 * OnLoadingComplete labels and reveals the toggles whose type appears in ViewModel.Hours, routes
 * their clicks to showCalendar and selects the first calendar. showCalendar rebuilds the hours
 * list, moves the selection indicator and records the choice in the view model. OnDestroyView
 * empties the dictionary, so OnViewCreated must build it again before it is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AppCore.Annotations;
using OloApiClient.Entities;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Extensions;
using AppCore.ViewModels.Vendor;
using Android.Views;
using AppCore.Data.Entities;
using MvvmCross.Localization;
using MvvmCross.Binding.Droid.BindingContext;

namespace AppCoreUI.Droid.Views.Vendor
{
    [HideBasket]
    public class VendorInfoView : FragmentBase
    {
        private LinearLayout _hoursContainer;
        private bool _initialized;
        private IDictionary<CalendarType, CalendarToggleHolder> _calendarToggles;

        protected override int LayoutId => AppCoreUI.DroidResources.Resource.Layout.Vendor_Info;

        public new VendorInfoViewModel ViewModel => (VendorInfoViewModel)base.ViewModel;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _hoursContainer = view.FindViewById<LinearLayout>(AppCoreUI.DroidResources.Resource.Id.HoursContainer);
            // Each holder hooks its TextView's Click in its constructor, but a tap does nothing
            // until OnLoadingComplete assigns the holder's Click action.
            Func<int, int, int, CalendarType, CalendarToggleHolder> buildHolder = (containerId, toggleId, indicatorId, calendarType) =>
            {
                return new CalendarToggleHolder(view.FindViewById<RelativeLayout>(containerId), view.FindViewById<TextView>(toggleId), view.FindViewById<View>(indicatorId), calendarType, Language);
            };
            // These keys are the only types showCalendar can index; any other type apart from
            // Unknown throws there.
            _calendarToggles = new Dictionary<CalendarType, CalendarToggleHolder>
            {
                {CalendarType.Business,  buildHolder(AppCoreUI.DroidResources.Resource.Id.BusinessCalendarContainer, AppCoreUI.DroidResources.Resource.Id.ShowBusinessCalendar, AppCoreUI.DroidResources.Resource.Id.BusinessCalendarIndicator, CalendarType.Business)},
                {CalendarType.Delivery,  buildHolder(AppCoreUI.DroidResources.Resource.Id.DeliveryCalendarContainer, AppCoreUI.DroidResources.Resource.Id.ShowDeliveryCalendar, AppCoreUI.DroidResources.Resource.Id.DeliveryCalendarIndicator, CalendarType.Delivery)},
                {CalendarType.Curbside,  buildHolder(AppCoreUI.DroidResources.Resource.Id.CurbsideCalendarContainer, AppCoreUI.DroidResources.Resource.Id.ShowCurbsideCalendar, AppCoreUI.DroidResources.Resource.Id.CurbsideCalendarIndicator, CalendarType.Curbside)},
                {CalendarType.DriveThru, buildHolder(AppCoreUI.DroidResources.Resource.Id.DriveThruCalendarContainer, AppCoreUI.DroidResources.Resource.Id.ShowDriveThruCalendar, AppCoreUI.DroidResources.Resource.Id.DriveThruCalendarIndicator, CalendarType.DriveThru)},
                {CalendarType.DineIn,    buildHolder(AppCoreUI.DroidResources.Resource.Id.DineInCalendarContainer, AppCoreUI.DroidResources.Resource.Id.ShowDineInCalendar, AppCoreUI.DroidResources.Resource.Id.DineInCalendarIndicator, CalendarType.DineIn)},
            };
            AddFocusCommand(AppCoreUI.DroidResources.Resource.Id.FavoriteIcon, 1000, ViewModel.UpdateFavoriteLocationCommand);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = Language.GetText("VendorInfo_Title");

            // Cleared so the showCalendar call below selects the first calendar without an
            // announcement; only clicks made after the flag is set announce the selection.
            _initialized = false;
            foreach (var togglePair in _calendarToggles)
            {
                // Types missing from Hours keep their containers as the layout left them and get
                // no click action.
                var calendar = ViewModel.Hours?.FirstOrDefault(cal => cal.Type == togglePair.Key);
                if (calendar != null)
                {
                    togglePair.Value.Text = calendar.Label;
                    togglePair.Value.Click = showCalendar;
                    togglePair.Value.Container.Visibility = ViewStates.Visible;
                }
            }

            // Opens on the first calendar in Hours order; when Hours is null or empty,
            // default(CalendarType) is passed instead.
            showCalendar(ViewModel.Hours?.FirstOrDefault()?.Type ?? default(CalendarType));
            _initialized = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Each holder unhooks its toggle click and drops its view references, so the
            // dictionary no longer holds the destroyed views.
            foreach (var keyValuePair in _calendarToggles)
            {
                keyValuePair.Value.Clear();
            }

            _calendarToggles.Clear();
        }

        private void showCalendar(CalendarType type)
        {
            // Cleared before the Unknown check, so Unknown leaves an empty hours list.
            _hoursContainer.RemoveAllViews();
            if (type == CalendarType.Unknown)
            {
                return;
            }

            ViewModel.SelectedCalendarType = type;
            // Only one toggle stays selected: every selected holder is reset, which hides its
            // indicator, before the new one is set.
            foreach (var toggle in _calendarToggles.Where(cp => cp.Value.Selected))
            {
                toggle.Value.Selected = false;
            }

            _calendarToggles[type].Selected = true;
            // Skipped on the first display from OnLoadingComplete, so only a choice made by the
            // user is announced.
            if (_initialized)
            {
                _calendarToggles[type].ReadState();
            }

            // Single throws unless Hours holds exactly one calendar of this type.
            var hoursSummary = ViewModel.Hours.Single(cal => cal.Type == type);
            foreach (var day in hoursSummary.Days)
            {
                // One inflated row per day, showing the day key's text and its hour entries one
                // per line; a day with two ranges shows them on two lines.
                var view = this.BindingInflate(AppCoreUI.DroidResources.Resource.Layout.Vendor_Info_WorkingHours, null);
                view.FindViewById<TextView>(AppCoreUI.DroidResources.Resource.Id.Day).Text = day.Key.ToString();
                view.FindViewById<TextView>(AppCoreUI.DroidResources.Resource.Id.Hours).Text = string.Join(Environment.NewLine, day.Value);
                _hoursContainer.AddView(view);
            }
        }

        /// <summary>
        /// Wraps one toggle's views, forwards taps on its label to Click with its CalendarType, and
        /// lets Selected drive the indicator's visibility.
        /// </summary>
        private class CalendarToggleHolder
        {
            private TextView _toggle;
            private View _indicator;
            private IMvxLanguageBinder _language;
            private bool _selected;
            public RelativeLayout Container { get; private set; }
            public CalendarType CalendarType { get; private set; }
            public Action<CalendarType> Click { get; set; }

            /// <summary>
            /// The getter returns null after Clear, because Clear drops the TextView.
            /// </summary>
            public string Text { get => _toggle?.Text; set => _toggle.Text = value; }

            public bool Selected
            {
                get => _selected;
                set
                {
                    _selected = value;
                    SetIndicator();
                }
            }

            private void SetIndicator()
            {
                // Invisible rather than Gone, so the indicator keeps its space and the layout does
                // not shift when the selection moves.
                _indicator.Visibility = _selected ? ViewStates.Visible : ViewStates.Invisible;
            }

            public CalendarToggleHolder(RelativeLayout container, TextView toggle, View indicator, CalendarType calendarType, IMvxLanguageBinder language)
            {
                _toggle = toggle;
                _language = language;
                _toggle.Click += OnClick;

                _indicator = indicator;
                Container = container;
                CalendarType = calendarType;
            }

            public void ReadState()
            {
                if (_selected)
                {
                    // Spoken as the toggle's text followed by the localized Accessibility_Selected
                    // string.
                    _toggle.AnnounceForAccessibility($"{_toggle.Text} {_language.GetText("Accessibility_Selected")}");
                }
            }

            public void Clear()
            {
                _toggle.Click -= OnClick;
                _toggle = null;
                Container = null;
                _indicator = null;
                Click = null;
            }

            private void OnClick(object sender, EventArgs e)
            {
                Click?.Invoke(CalendarType);
            }
        }
    }
}
