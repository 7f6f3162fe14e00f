/*
 * Fragment that plays a Lottie animation above a text label while something is loading. The label
 * is stored in Arguments and written to the TextView both by the setter and on every OnResume.
 * Both paths are needed because the setter may run before OnCreateView has found the view.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Views;
using AppCoreUI.DroidResources;
using Com.Airbnb.Lottie;
using MvvmCross.Plugins.Visibility;
using System.Text;

namespace AppCoreUI.Droid.Dialogs
{
    public class LoadingIndicatorFragment : OloFragmentBase
    {
        private const string LabelKey = "Label";
        private LottieAnimationView _animation;
        private TextView _label;

        protected override int LayoutId => Resource.Layout.Dialog_LoadingIndicator;

        public LoadingIndicatorFragment()
        {
            Arguments = new Bundle();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _animation = view.FindViewById<LottieAnimationView>(Resource.Id.LoadingAnimation);
            _animation.PlayAnimation();

            _label = view.FindViewById<TextView>(Resource.Id.LoadingLabel);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            BindLabel();
        }

        public string Label
        {
            get { return Arguments.GetString(LabelKey); }
            set
            {
                Arguments.PutString(LabelKey, value);
                BindLabel();
            }
        }

        public void SetAdaFocusOnLabel()
        {
            _label?.SetAdaFocus(360, true);
        }

        private void BindLabel()
        {
            // Before OnCreateView only the stored value changes; OnResume applies it later.
            if (_label == null) return;

            _label.Text = Label;
            // Each bind calls SetAdaFocus on the label with a 360 ms delay, so the new text gets
            // focus again.
            _label.SetAdaFocus(360, true);
        }
    }
}
