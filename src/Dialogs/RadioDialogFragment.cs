/*
 * Shows a single-choice radio list dialog and reports either the tapped index or a cancel to the
 * target fragment. GetInstance packs the title, the initial selection and the items into
 * Arguments, OnCreate unpacks them into fields, and OnCreateDialog builds the list from those
 * fields. Picking an item reports Ok and dismisses the dialog at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V4.App;
using MvvmCross.Platform;
using MvvmCross.Localization;
using System.Collections.Generic;

using AndroidResourceId = AppCoreUI.DroidResources.Resource.Id;

namespace AppCoreUI.Droid.Dialogs
{
    public class RadioDialogFragment : Android.Support.V4.App.DialogFragment
    {
        private string _title;
        private int    _selectedIndex;
        IList<string>  _items;

        private OloAlertDialogBuilder _builder;

        private IMvxLanguageBinder _language;

        /// <summary>
        /// The constructor is public so the framework can recreate the fragment; code gets
        /// instances from GetInstance and its Arguments bundle.
        /// </summary>
        public RadioDialogFragment()
        {
            // Resolved at construction, so the MvvmCross container must already be set up whenever
            // the fragment is created, including when the framework recreates it.
            _language = Mvx.Resolve<IMvxLanguageBinder>();
        }

        public static RadioDialogFragment GetInstance(string title, int selectedIndex, IList<string> items)
        {
            // These bundle keys must match the ones read in OnCreate.
            var parameters = new Bundle();
            parameters.PutString("title", title);
            parameters.PutInt("selectedIndex", selectedIndex);
            parameters.PutStringArrayList("items", items);

            return new RadioDialogFragment() 
            {
                Arguments = parameters
            };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _title          = Arguments.GetString("title");
            _selectedIndex  = Arguments.GetInt("selectedIndex");
            _items          = Arguments.GetStringArrayList("items");
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var adapter = new ArrayAdapter<string>(Activity, AppCoreUI.DroidResources.Resource.Layout.RadioDialogFragmentItem , _items);

            _builder = new OloAlertDialogBuilder(Activity)
                        .SetPositiveButtonLegacy(_language.GetText("Button_Cancel"), delegate {
                            TargetFragment?.OnActivityResult(
                            TargetRequestCode,
                            (int)Result.Canceled,
                            null);
                        })
                        .SetTitle(_title)
                        .SetSingleChoiceItems(adapter, _selectedIndex, (s, a) => {
                            
                            // The tapped row index goes back under the "selectedIndex" extra, the
                            // same key used for the initial selection.
                            var data = new Intent();
                            data.PutExtra("selectedIndex", a.Which);

                            TargetFragment.OnActivityResult(
                                TargetRequestCode,
                                (int)Result.Ok,
                                data);

                            ((Dialog)s).Dismiss();
                        });

            return _builder.Create();
        }

		public override void OnStart()
		{
			base.OnStart();
			// Asks the builder to set accessibility focus with a 350 ms delay each time the dialog
			// starts.
			_builder.SetDialogAdaFocus(350);
		}
	}
}
