/*
 * Builds the account-creation form and caches its five text fields and the country row when the
 * view is inflated. It then registers focus callbacks on two view model commands. After account
 * creation, the returned code picks a field to focus, or the button container for any other code.
 * After country selection, focus goes back to the country row.
 */
using AppCore.ViewModels.User;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    public class CreateAccountView : FragmentBase
    {
        private EditText _email;
        private EditText _password;
        private EditText _confirmPassword;
        private EditText _firstName;
        private EditText _lastName;
        private LinearLayout _currentCountryLayout;

        protected override int LayoutId => Resource.Layout.User_CreateAccount;

        private CreateAccountViewModel ViewModel => (CreateAccountViewModel) base.ViewModel;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Title = GetLanguage("CreateAccount_Title");
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _email = view.FindViewById<EditText>(Resource.Id.Email);
            _password = view.FindViewById<EditText>(Resource.Id.Password);
            _confirmPassword = view.FindViewById<EditText>(Resource.Id.Confirm);
            _firstName = view.FindViewById<EditText>(Resource.Id.FirstName);
            _lastName = view.FindViewById<EditText>(Resource.Id.LastName);
            _currentCountryLayout = view.FindViewById<LinearLayout>(Resource.Id.CurrentCountryLayout);
            _currentCountryLayout.FindViewById<TextView>(Resource.Id.CurrentCountry).TintDrawable(CompoundDrawableIndex.Right);

            AddFocusCommand(CreateAccountActionFinished, ViewModel.CreateAccountCommand);
            AddFocusCommand(SelectCountryCommandFinished, ViewModel.SelectCountryCommand);

            return view;
        }

        private void CreateAccountActionFinished(int commandResult)
        {
            EditText focusField = null;
            // Codes 1 to 5 select email, password, confirm, first name and last name. For example,
            // a result of 3 focuses the confirm-password field.
            switch (commandResult)
            {
                case 1:
                    focusField = _email;
                    break;
                case 2:
                    focusField = _password;
                    break;
                case 3:
                    focusField = _confirmPassword;
                    break;
                case 4:
                    focusField = _firstName;
                    break;
                case 5:
                    focusField = _lastName;
                    break;
                default:
                    // Any code outside 1 to 5 sends focus to the button container and returns
                    // early. The null-conditional calls cover a view that is already gone.
                    View?.FindViewById(Resource.Id.ButtonContainer)?.SetAdaFocus();
                    return;
            }

            if (focusField != null)
            {
                focusField.RequestFocus();
                // The soft keyboard is opened only when touch exploration is off, so screen-reader
                // users get focus without the keyboard appearing.
                if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled)
                {
                    focusField.ShowSoftInput();
                }
            }
        }

        /// <summary>
        /// The command result is not used. Focus goes to the country row whenever that row was
        /// found.
        /// </summary>
        private void SelectCountryCommandFinished(int ignored) => _currentCountryLayout?.SetAdaFocus();
    }
}
