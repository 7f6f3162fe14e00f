/*
 * Shows a single-choice radio list as an alert dialog and reports which index was picked. Title,
 * cancel text, choices and the selected index are all stored in the fragment's Arguments bundle
 * rather than in fields. OnCreateDialog reads them back to build the dialog. Tapping an item
 * stores its index and immediately reports a positive click, so no separate confirm button is
 * needed. The builder is kept so OnResume can move accessibility focus into the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCoreUI.DroidResources;
using System.Collections.Generic;

namespace AppCoreUI.Droid.Dialogs
{
    public class ChoiceListDialogFragment : DialogFragmentBase
    {
        /// <summary>
        /// Marks that no item is chosen. SelectedIndex returns it when nothing is stored, and
        /// passing -1 to SetSingleChoiceItems leaves every radio button unchecked.
        /// </summary>
        public const int NoSelection = -1;

        private const string TitleKey = "Title";
        private const string CancelButtonKey = "CancelButton";
        private const string ChoicesKey = "Choices";
        private const string SelectedIndexKey = "SelectedIndex";
        
        private OloAlertDialogBuilder _builder;

        public string Title
        {
            get { return Arguments.GetString(TitleKey); }
            set { Arguments.PutString(TitleKey, value); }
        }

        public string CancelButton
        {
            get { return Arguments.GetString(CancelButtonKey); }
            set { Arguments.PutString(CancelButtonKey, value); }
        }

        public IList<string> Choices
        {
            get { return Arguments.GetStringArrayList(ChoicesKey); }
            set { Arguments.PutStringArrayList(ChoicesKey, value); }
        }

        public int SelectedIndex
        {
            get { return Arguments.GetInt(SelectedIndexKey, NoSelection); }
            set { Arguments.PutInt(SelectedIndexKey, value); }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Each choice is shown with the RadioDialogFragmentItem layout, and the stored
            // SelectedIndex pre-checks the current choice.
            var adapter = new ArrayAdapter<string>(Activity, Resource.Layout.RadioDialogFragmentItem, Choices);

            _builder = new OloAlertDialogBuilder(Activity)
                .SetTitle(Title)
                .SetNegativeButton(CancelButton)
                .SetSingleChoiceItems(adapter, SelectedIndex, ChoiceSelected);

            return _builder.Create();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Set focus on dialog layer so buttons are active in A11y mode.  Delay focus long enough
            // for it to focus on one of the radio inputs, otherwise it'll wind up back in the backing layer.
            _builder?.SetDialogAdaFocus(350);
        }

        /// <summary>
        /// args.Which is the tapped position. It is stored before OnPositiveButtonClick so that
        /// handlers reading SelectedIndex during the click see the new choice.
        /// </summary>
        private void ChoiceSelected(object sender, DialogClickEventArgs args)
        {
            SelectedIndex = args.Which;

            OnPositiveButtonClick(this, null);
        }
    }
}
