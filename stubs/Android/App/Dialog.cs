// Stand-in for Mono.Android's android.app.Dialog and AlertDialog: a window of views; a showing dialog is listed in AndroidHost.ShowingDialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>A dialog: its own window with a content view; Show/Dismiss/Cancel with listeners and events.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private readonly PhoneWindow _window;
        private bool _created;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private IDialogInterfaceOnDismissListener _dismissListener;
        private IDialogInterfaceOnShowListener _showListener;
        private EventHandler _cancelEvent;
        private EventHandler _dismissEvent;
        private EventHandler _showEvent;

        public Dialog(Context context)
            : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            Context = themeResId != 0 ? new ContextThemeWrapper(context, themeResId) : context;
            _window = new PhoneWindow(Context);
        }

        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
            : this(context, 0)
        {
            Cancelable = cancelable;
            _cancelListener = cancelListener;
        }

        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler)
            : this(context, 0)
        {
            Cancelable = cancelable;
            _cancelEvent += cancelHandler;
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Context = Application.Context;
            _window = new PhoneWindow(Context);
        }

        public Context Context { get; }

        public Window Window => _window;

        public bool IsShowing { get; private set; }

        /// <summary>Back and outside taps cancel the dialog when true.</summary>
        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        /// <summary>The title set with SetTitle (stand-in: for printing).</summary>
        public string Title { get; private set; }

        public Activity OwnerActivity { get; set; }

        public void SetOwnerActivity(Activity activity) => OwnerActivity = activity;

        public LayoutInflater LayoutInflater => _window.LayoutInflater;

        public View CurrentFocus => _window.CurrentFocus;

        public virtual void SetContentView(View view) => _window.SetContentView(view);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => _window.SetContentView(view, @params);

        public virtual void SetContentView(int layoutResID) => _window.SetContentView(layoutResID);

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => _window.AddContentView(view, @params);

        public View FindViewById(int id) => _window.FindViewById(id);

        public T FindViewById<T>(int id)
            where T : View => _window.FindViewById<T>(id);

        public virtual void SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

        public virtual void SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

        public void SetTitle(string title)
        {
            Title = title;
            OnTitleChanged(title);
        }

        internal virtual void OnTitleChanged(string title)
        {
        }

        public virtual void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _showListener = listener;

        public event EventHandler CancelEvent
        {
            add => _cancelEvent += value;
            remove => _cancelEvent -= value;
        }

        public event EventHandler DismissEvent
        {
            add => _dismissEvent += value;
            remove => _dismissEvent -= value;
        }

        public event EventHandler ShowEvent
        {
            add => _showEvent += value;
            remove => _showEvent -= value;
        }

        /// <summary>Runs OnCreate once (as Show does first).</summary>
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
            if (IsShowing)
            {
                return;
            }
            Create();
            OnStart();
            var metrics = Context.Resources.DisplayMetrics;
            _window.Attach(metrics.WidthPixels * 9 / 10, metrics.HeightPixels / 2);
            IsShowing = true;
            lock (AndroidHost.ShowingDialogs)
            {
                AndroidHost.ShowingDialogs.Add(this);
            }
            _showListener?.OnShow(this);
            _showEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Hide()
        {
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            lock (AndroidHost.ShowingDialogs)
            {
                AndroidHost.ShowingDialogs.Remove(this);
            }
            _window.Detach();
            OnStop();
            _dismissListener?.OnDismiss(this);
            _dismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            _cancelListener?.OnCancel(this);
            _cancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>The back button: cancels when cancelable.</summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual Bundle OnSaveInstanceState() => new Bundle();

        public virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }
    }

    /// <summary>A dialog with title, message, items or a custom view, and up to three buttons (ids android.R.id.button1..3).</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, ButtonSpec> _buttons = new Dictionary<int, ButtonSpec>();
        private readonly Dictionary<int, Button> _buttonViews = new Dictionary<int, Button>();
        private string _message;
        private View _customView;
        private View _customTitle;
        private IListAdapter _adapter;
        private int _checkedItem = -1;
        private bool _singleChoice;
        private EventHandler<DialogClickEventArgs> _itemHandler;
        private TextView _titleView;
        private TextView _messageView;
        private ListView _listView;

        protected AlertDialog(Context context)
            : this(context, 0)
        {
        }

        protected AlertDialog(Context context, int themeResId)
            : base(context, themeResId)
        {
        }

        protected AlertDialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
            : base(context, cancelable, cancelListener)
        {
        }

        public ListView ListView => _listView;

        public string Message => _message;

        public Button GetButton(int whichButton)
        {
            return _buttonViews.TryGetValue(whichButton, out var button) ? button : null;
        }

        public Button GetButton(DialogButtonType whichButton) => GetButton((int)whichButton);

        public void SetMessage(string message)
        {
            _message = message;
            if (_messageView != null)
            {
                _messageView.Text = message;
                _messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

        public void SetView(View view) => _customView = view;

        public void SetCustomTitle(View customTitleView) => _customTitle = customTitleView;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[whichButton] = new ButtonSpec(text, handler);

        public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)whichButton, text, handler);

        internal void SetItems(IListAdapter adapter, int checkedItem, bool singleChoice, EventHandler<DialogClickEventArgs> handler)
        {
            _adapter = adapter;
            _checkedItem = checkedItem;
            _singleChoice = singleChoice;
            _itemHandler = handler;
        }

        internal override void OnTitleChanged(string title)
        {
            if (_titleView != null)
            {
                _titleView.Text = title;
                _titleView.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (_customTitle != null)
            {
                root.AddView(_customTitle);
            }
            else
            {
                _titleView = new TextView(Context) { Id = Android.Resource.Id.Title, Text = Title };
                _titleView.Visibility = string.IsNullOrEmpty(Title) ? ViewStates.Gone : ViewStates.Visible;
                root.AddView(_titleView);
            }
            _messageView = new TextView(Context) { Id = Android.Resource.Id.Message, Text = _message };
            _messageView.Visibility = string.IsNullOrEmpty(_message) ? ViewStates.Gone : ViewStates.Visible;
            root.AddView(_messageView);
            if (_adapter != null)
            {
                _listView = new ListView(Context) { Id = Android.Resource.Id.List };
                _listView.ChoiceMode = _singleChoice ? ChoiceMode.Single : ChoiceMode.None;
                _listView.Adapter = _adapter;
                if (_singleChoice && _checkedItem >= 0)
                {
                    _listView.SetItemChecked(_checkedItem, true);
                }
                _listView.ItemClick += (sender, e) =>
                {
                    if (_singleChoice)
                    {
                        _listView.SetItemChecked(e.Position, true);
                    }
                    _itemHandler?.Invoke(this, new DialogClickEventArgs(e.Position));
                    if (!_singleChoice)
                    {
                        Dismiss();
                    }
                };
                root.AddView(_listView);
            }
            if (_customView != null)
            {
                var custom = new FrameLayout(Context) { Id = Android.Resource.Id.Custom };
                if (_customView.Parent is ViewGroup oldParent)
                {
                    oldParent.RemoveView(_customView);
                }
                custom.AddView(_customView);
                root.AddView(custom);
            }
            var buttonBar = new LinearLayout(Context) { Orientation = Orientation.Horizontal, Id = Android.Resource.Id.ButtonPanel };
            AddButton(buttonBar, (int)DialogButtonType.Neutral, Android.Resource.Id.Button3);
            AddButton(buttonBar, (int)DialogButtonType.Negative, Android.Resource.Id.Button2);
            AddButton(buttonBar, (int)DialogButtonType.Positive, Android.Resource.Id.Button1);
            root.AddView(buttonBar);
            SetContentView(root);
        }

        private void AddButton(LinearLayout bar, int which, int id)
        {
            var button = new Button(Context) { Id = id };
            _buttonViews[which] = button;
            if (!_buttons.TryGetValue(which, out var spec))
            {
                button.Visibility = ViewStates.Gone;
                bar.AddView(button);
                return;
            }
            button.Text = spec.Text;
            button.Click += (sender, e) =>
            {
                spec.Handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            bar.AddView(button);
        }

        private sealed class ButtonSpec
        {
            public ButtonSpec(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Text = text;
                Handler = handler;
            }

            public string Text { get; }
            public EventHandler<DialogClickEventArgs> Handler { get; }
        }

        /// <summary>Builds an AlertDialog.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly int _theme;
            private string _title;
            private string _message;
            private View _view;
            private View _customTitle;
            private bool _cancelable = true;
            private IListAdapter _adapter;
            private int _checkedItem = -1;
            private bool _singleChoice;
            private EventHandler<DialogClickEventArgs> _itemHandler;
            private IDialogInterfaceOnDismissListener _dismissListener;
            private IDialogInterfaceOnCancelListener _cancelListener;
            private EventHandler _dismissHandler;
            private EventHandler _cancelHandler;
            private readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> _buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context)
                : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                Context = context;
                _theme = themeResId;
            }

            public Context Context { get; }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(Context.Resources.GetString(messageId));

            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }

            public Builder SetView(int layoutResId)
            {
                _view = LayoutInflater.From(Context).Inflate(layoutResId, null, false);
                return this;
            }

            public Builder SetCustomTitle(View customTitleView)
            {
                _customTitle = customTitleView;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public Builder SetIcon(int iconId) => this;

            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Positive, text, handler);

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Positive, Context.Resources.GetString(textId), handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Negative, text, handler);

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Negative, Context.Resources.GetString(textId), handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Neutral, text, handler);

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Neutral, Context.Resources.GetString(textId), handler);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _adapter = new ArrayAdapter<string>(Context, 0, items);
                _singleChoice = false;
                _itemHandler = handler;
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(new ArrayAdapter<string>(Context, 0, items), checkedItem, handler);

            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _adapter = adapter;
                _checkedItem = checkedItem;
                _singleChoice = true;
                _itemHandler = handler;
                return this;
            }

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                _adapter = adapter;
                _singleChoice = false;
                _itemHandler = handler;
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                _dismissListener = listener;
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                _cancelListener = listener;
                return this;
            }

            public Builder SetOnDismissListener(EventHandler handler)
            {
                _dismissHandler = handler;
                return this;
            }

            public Builder SetOnCancelListener(EventHandler handler)
            {
                _cancelHandler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context, _theme);
                if (_title != null)
                {
                    dialog.SetTitle(_title);
                }
                dialog.SetMessage(_message);
                dialog.SetView(_view);
                dialog.SetCustomTitle(_customTitle);
                dialog.SetCancelable(_cancelable);
                dialog.SetCanceledOnTouchOutside(_cancelable);
                foreach (var button in _buttons)
                {
                    dialog.SetButton(button.Item1, button.Item2, button.Item3);
                }
                if (_adapter != null)
                {
                    dialog.SetItems(_adapter, _checkedItem, _singleChoice, _itemHandler);
                }
                if (_dismissListener != null)
                {
                    dialog.SetOnDismissListener(_dismissListener);
                }
                if (_cancelListener != null)
                {
                    dialog.SetOnCancelListener(_cancelListener);
                }
                if (_dismissHandler != null)
                {
                    dialog.DismissEvent += _dismissHandler;
                }
                if (_cancelHandler != null)
                {
                    dialog.CancelEvent += _cancelHandler;
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder AddButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons.RemoveAll(b => b.Item1 == (int)which);
                _buttons.Add(Tuple.Create((int)which, text, handler));
                return this;
            }
        }
    }
}
