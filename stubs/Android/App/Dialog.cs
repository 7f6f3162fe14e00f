// Stand-in for Mono.Android's android.app.Dialog and AlertDialog: a window of views; a showing dialog is listed in AndroidHost.ShowingDialogs.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private readonly PhoneWindow _window;
        private bool _created;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private IDialogInterfaceOnDismissListener _dismissListener;
        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId)
        {
            Context = themeResId != 0 ? new ContextThemeWrapper(context, themeResId) : context;
            _window = new PhoneWindow(Context);
        }
        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Context = Application.Context;
            _window = new PhoneWindow(Context);
        }
        public Context Context { get; }
        public Window Window => _window;
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string Title { get; private set; }
        public Activity OwnerActivity { get; set; }
        public LayoutInflater LayoutInflater => _window.LayoutInflater;
        public virtual void SetContentView(View view) => _window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => _window.FindViewById<T>(id);
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;
        public void Create()
        {
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
        }
        public virtual void Show()
        {
            if (IsShowing) { return; }
            Create();
            OnStart();
            var metrics = Context.Resources.DisplayMetrics;
            // The window always gets nine tenths of the screen width and half its height here, a
            // fixed size that Android's Dialog does not impose.
            _window.Attach(metrics.WidthPixels * 9 / 10, metrics.HeightPixels / 2);
            IsShowing = true;
            lock (AndroidHost.ShowingDialogs) { AndroidHost.ShowingDialogs.Add(this); }
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Hide does nothing in this stub. Android's Dialog hides the window's decor view, and the
        /// dialog stays in the showing state.
        /// </summary>
        public virtual void Hide() { }
        public virtual void Dismiss()
        {
            if (!IsShowing) { return; }
            IsShowing = false;
            lock (AndroidHost.ShowingDialogs) { AndroidHost.ShowingDialogs.Remove(this); }
            _window.Detach();
            OnStop();
            _dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Cancel()
        {
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
        public virtual void OnBackPressed()
        {
            if (Cancelable) { Cancel(); }
        }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
    }
    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context, 0) { }
    }
}
