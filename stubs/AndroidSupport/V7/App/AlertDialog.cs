// Stand-in for AppCompat's android.support.v7.app.AlertDialog and AppCompatDialog: a dialog whose content is a plain view tree (title, message, custom view, choice list, buttons).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    /// <summary>A framework Dialog with AppCompat theming (none here).</summary>
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context)
            : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme)
            : base(context, theme)
        {
        }

        protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool SupportRequestWindowFeature(int featureId)
        {
            return true;
        }
    }

    /// <summary>
    /// An alert dialog built by its Builder. Its content view is a vertical LinearLayout holding the
    /// title, the message, the custom view, the single-choice list and a bar of the three Buttons
    /// (ids android.R.id.button3/2/1 = neutral, negative, positive; a button without text is Gone).
    /// A button click runs the builder's handler and dismisses the dialog, unless the app has set its
    /// own click handler on that button (as on Android, where that replaces the built-in one).
    /// </summary>
    public class AlertDialog : AppCompatDialog
    {
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        internal AlertDialog(Context context, int theme)
            : base(context, theme)
        {
        }

        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ListView ListView { get; private set; }

        public Button GetButton(int whichButton)
        {
            return _buttons.TryGetValue(whichButton, out var button) ? button : null;
        }

        internal void Build(Builder builder)
        {
            var context = Context;
            var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            if (builder.CustomTitle != null)
            {
                Detach(builder.CustomTitle);
                root.AddView(builder.CustomTitle);
            }
            else if (!string.IsNullOrEmpty(builder.Title))
            {
                root.AddView(new TextView(context) { Id = Android.Resource.Id.Title, Text = builder.Title });
                SetTitle(builder.Title);
            }
            if (!string.IsNullOrEmpty(builder.Message))
            {
                root.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = builder.Message });
            }
            if (builder.View != null)
            {
                Detach(builder.View);
                root.AddView(builder.View);
            }
            if (builder.ListAdapter != null)
            {
                var list = new ListView(context) { Id = Android.Resource.Id.List };
                list.ChoiceMode = builder.IsSingleChoice ? ChoiceMode.Single : ChoiceMode.None;
                list.Adapter = builder.ListAdapter;
                if (builder.IsSingleChoice && builder.CheckedItem >= 0)
                {
                    list.SetItemChecked(builder.CheckedItem, true);
                }
                var handler = builder.ListHandler;
                list.ItemClick += (sender, e) =>
                {
                    if (builder.IsSingleChoice)
                    {
                        list.SetItemChecked(e.Position, true);
                    }
                    handler?.Invoke(this, new DialogClickEventArgs(e.Position));
                    if (!builder.IsSingleChoice)
                    {
                        Dismiss();
                    }
                };
                ListView = list;
                root.AddView(list);
            }
            var bar = new LinearLayout(context) { Orientation = Orientation.Horizontal, Id = Android.Resource.Id.ButtonPanel };
            AddButton(bar, (int)DialogButtonType.Neutral, Android.Resource.Id.Button3, builder.NeutralText, builder.NeutralHandler);
            AddButton(bar, (int)DialogButtonType.Negative, Android.Resource.Id.Button2, builder.NegativeText, builder.NegativeHandler);
            AddButton(bar, (int)DialogButtonType.Positive, Android.Resource.Id.Button1, builder.PositiveText, builder.PositiveHandler);
            root.AddView(bar);
            SetContentView(root);
            SetCancelable(builder.Cancelable);
            if (builder.CancelListener != null)
            {
                SetOnCancelListener(builder.CancelListener);
            }
            if (builder.DismissListener != null)
            {
                SetOnDismissListener(builder.DismissListener);
            }
        }

        private void AddButton(LinearLayout bar, int which, int id, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new DialogButton(Context, this, which, handler)
            {
                Id = id,
                Text = text ?? string.Empty,
                Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible,
            };
            _buttons[which] = button;
            bar.AddView(button);
        }

        private static void Detach(View view)
        {
            if (view.Parent is ViewGroup parent)
            {
                parent.RemoveView(view);
            }
        }

        private sealed class DialogButton : Button
        {
            private readonly AlertDialog _dialog;
            private readonly int _which;
            private readonly EventHandler<DialogClickEventArgs> _handler;

            public DialogButton(Context context, AlertDialog dialog, int which, EventHandler<DialogClickEventArgs> handler)
                : base(context)
            {
                _dialog = dialog;
                _which = which;
                _handler = handler;
            }

            public override bool PerformClick()
            {
                if (HasOnClickListeners)
                {
                    return base.PerformClick();
                }
                _handler?.Invoke(_dialog, new DialogClickEventArgs(_which));
                _dialog.Dismiss();
                return true;
            }
        }

        /// <summary>Collects the dialog's parts; Create builds the dialog.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly int _theme;

            public Builder(Context context)
                : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                _context = context;
                _theme = themeResId;
            }

            public Context Context => _context;

            internal string Title { get; private set; }
            internal string Message { get; private set; }
            internal View CustomTitle { get; private set; }
            internal View View { get; private set; }
            internal bool Cancelable { get; private set; } = true;
            internal string PositiveText { get; private set; }
            internal string NegativeText { get; private set; }
            internal string NeutralText { get; private set; }
            internal EventHandler<DialogClickEventArgs> PositiveHandler { get; private set; }
            internal EventHandler<DialogClickEventArgs> NegativeHandler { get; private set; }
            internal EventHandler<DialogClickEventArgs> NeutralHandler { get; private set; }
            internal IListAdapter ListAdapter { get; private set; }
            internal int CheckedItem { get; private set; } = -1;
            internal bool IsSingleChoice { get; private set; }
            internal EventHandler<DialogClickEventArgs> ListHandler { get; private set; }
            internal IDialogInterfaceOnCancelListener CancelListener { get; private set; }
            internal IDialogInterfaceOnDismissListener DismissListener { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(_context.GetString(titleId));
            }

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(_context.GetString(messageId));
            }

            public Builder SetCustomTitle(View customTitleView)
            {
                CustomTitle = customTitleView;
                return this;
            }

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetView(int layoutResId)
            {
                View = LayoutInflater.From(_context).Inflate(layoutResId, null);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                PositiveText = text;
                PositiveHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetPositiveButton(_context.GetString(textId), handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                NegativeText = text;
                NegativeHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetNegativeButton(_context.GetString(textId), handler);
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                NeutralText = text;
                NeutralHandler = handler;
                return this;
            }

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return SetNeutralButton(_context.GetString(textId), handler);
            }

            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                ListAdapter = adapter;
                CheckedItem = checkedItem;
                IsSingleChoice = true;
                ListHandler = handler;
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                return SetSingleChoiceItems(new ArrayAdapter<string>(_context, Android.Resource.Layout.SimpleListItemSingleChoice, items), checkedItem, handler);
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                ListAdapter = new ArrayAdapter<string>(_context, Android.Resource.Layout.SimpleListItem1, items);
                IsSingleChoice = false;
                ListHandler = handler;
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                CancelListener = listener;
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                DismissListener = listener;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _theme);
                dialog.Build(this);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
