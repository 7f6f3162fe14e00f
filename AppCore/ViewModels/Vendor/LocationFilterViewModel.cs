/*
 * Edits the shared LocationFilter directly, so each toggle or reset raises its Changed event and
 * the find-locations screen refilters at once.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using AppCore.ViewModels.Base;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// The attributes the found restaurants can be narrowed to; choices apply at once.
    /// </summary>
    public class LocationFilterViewModel : ViewModelBase
    {
        private readonly LocationFilter _filter;

        public LocationFilterViewModel()
        {
            _filter = LocationFilter.Current;
            ToggleOptionCommand = CreateSyncCommand<FilterOption>(option =>
            {
                _filter.Toggle(option);
                // This screen does not subscribe to Changed, so it raises IsFilterActive itself
                // after each change.
                RaisePropertyChanged(nameof(IsFilterActive));
            });
            ResetFilterCommand = CreateSyncCommand(() =>
            {
                _filter.Reset();
                RaisePropertyChanged(nameof(IsFilterActive));
            });
            CloseCommand = CreateSyncCommand(CloseSelf);
        }

        /// <summary>
        /// Returns the filter's current list, which a later search replaces.
        /// </summary>
        public IList<FilterOption> FilterOptions => _filter.Options;
        public bool IsFilterActive => _filter.IsActive;
        public IMvxCommand ToggleOptionCommand { get; }
        public IMvxCommand ResetFilterCommand { get; }
        public IMvxCommand CloseCommand { get; }
    }
}
