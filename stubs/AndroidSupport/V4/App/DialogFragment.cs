// Stand-in for the support library's android.support.v4.app.DialogFragment: a fragment that shows its Dialog while started and removes itself when the dialog goes.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        private bool _cancelable = true, _dismissed = true, _viewDestroyed;
        private int _backStackId = -1;

        public Dialog Dialog { get; private set; }

        public bool Cancelable
        {
            get { return _cancelable; }
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = _viewDestroyed = false;
            return _backStackId = transaction.Add(this, tag).Commit();
        }

        /// <summary>
        /// Dismiss is the same call as DismissAllowingStateLoss here; the support library's Dismiss
        /// commits with Commit, which throws once the host's state has been saved.
        /// </summary>
        public virtual void Dismiss() => DismissAllowingStateLoss();

        public virtual void DismissAllowingStateLoss()
        {
            if (_dismissed)
            {
                return;
            }
            _dismissed = _viewDestroyed = true;
            Dialog?.Dismiss();
            if (_backStackId >= 0)
            {
                FragmentManager?.PopBackStack(_backStackId, FragmentManager.PopBackStackInclusive);
                _backStackId = -1;
            }
            else
            {
                FragmentManager?.BeginTransaction().Remove(this).Commit();
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
            {
                DismissAllowingStateLoss();
            }
        }

        internal override LayoutInflater GetLayoutInflater()
        {
            if (_containerId != 0)
            {
                return base.GetLayoutInflater();
            }
            Dialog = Dialog ?? OnCreateDialog(null);
            return LayoutInflater.From(Dialog.Context ?? Activity);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Dialog == null)
            {
                return;
            }
            // No check is made here that the view has no parent; the support library throws
            // IllegalStateException when a DialogFragment's view is attached to a container view.
            if (View != null)
            {
                Dialog.SetContentView(View);
            }
            Dialog.OwnerActivity = Activity;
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
            var dialog = Dialog;
            if (dialog != null)
            {
                _viewDestroyed = true;
                Dialog = null;
                dialog.Dismiss();
            }
        }
    }
}
