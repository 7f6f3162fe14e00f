// Stand-in for the support library's android.support.v4.app.DialogFragment: a fragment that shows its Dialog while started and removes itself when the dialog goes.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>
    /// Creates its dialog (OnCreateDialog) when its view would be created, shows it on start and
    /// removes itself from its manager when the dialog is dismissed.
    /// </summary>
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        private bool _cancelable = true;
        private bool _dismissed = true;
        private bool _shownByMe;
        private bool _viewDestroyed;
        private int _backStackId = -1;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        public bool Cancelable
        {
            get { return _cancelable; }
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public void SetStyle(int style, int theme)
        {
            Theme = theme;
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            _shownByMe = true;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            _shownByMe = true;
            transaction.Add(this, tag);
            _viewDestroyed = false;
            _backStackId = transaction.Commit();
            return _backStackId;
        }

        public void ShowNow(FragmentManager manager, string tag)
        {
            _dismissed = false;
            _shownByMe = true;
            manager.BeginTransaction().Add(this, tag).CommitNow();
        }

        public virtual void Dismiss()
        {
            DismissInternal(false);
        }

        public virtual void DismissAllowingStateLoss()
        {
            DismissInternal(true);
        }

        private void DismissInternal(bool allowStateLoss)
        {
            if (_dismissed)
            {
                return;
            }
            _dismissed = true;
            _shownByMe = false;
            if (Dialog != null)
            {
                Dialog.Dismiss();
            }
            _viewDestroyed = true;
            var manager = FragmentManager;
            if (manager == null)
            {
                return;
            }
            if (_backStackId >= 0)
            {
                manager.PopBackStack(_backStackId, FragmentManager.PopBackStackInclusive);
                _backStackId = -1;
            }
            else
            {
                var transaction = manager.BeginTransaction();
                transaction.Remove(this);
                if (allowStateLoss)
                {
                    transaction.CommitAllowingStateLoss();
                }
                else
                {
                    transaction.Commit();
                }
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity, Theme);
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
            {
                DismissInternal(true);
            }
        }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            if (!ShowsDialog)
            {
                return base.OnGetLayoutInflater(savedInstanceState);
            }
            if (Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
            }
            return LayoutInflater.From(Dialog?.Context ?? Activity);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (!_shownByMe)
            {
                _dismissed = false;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            if (!_shownByMe && !_dismissed)
            {
                _dismissed = true;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ShowsDialog = _containerId == 0 && ShowsDialog;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (!ShowsDialog || Dialog == null)
            {
                return;
            }
            var view = View;
            if (view != null)
            {
                if (view.Parent != null)
                {
                    throw new Java.Lang.IllegalStateException("DialogFragment can not be attached to a container view");
                }
                Dialog.SetContentView(view);
            }
            Dialog.SetOwnerActivity(Activity);
            Dialog.SetCancelable(_cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null)
            {
                _viewDestroyed = false;
                Dialog.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (Dialog != null)
            {
                _viewDestroyed = true;
                var dialog = Dialog;
                Dialog = null;
                dialog.Dismiss();
            }
        }
    }
}
