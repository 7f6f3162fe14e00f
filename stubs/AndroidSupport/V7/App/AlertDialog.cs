// Stand-in for AppCompat's android.support.v7.app.AlertDialog and AppCompatDialog: a dialog whose content is a plain view tree (title, message, custom view, choice list, buttons).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    /// <summary>
    /// The content view is a vertical LinearLayout: custom title, custom view, single-choice ListView and a bar of
    /// Buttons (android:id/button3, button2, button1 = neutral, negative, positive; Gone without text). A button's own click
    /// listener runs the builder's handler and dismisses; an app click handler on it replaces that, as on Android.
    /// </summary>
    public class AlertDialog : AppCompatDialog
    {
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        internal AlertDialog(Context context, int theme) : base(context, theme) { }

        /// <summary>
        /// Buttons exist as soon as Create returns here, whereas the support library builds them
        /// only when the dialog is first shown, so GetButton gives null before then.
        /// </summary>
        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var button) ? button : null;

        internal void Build(Builder b)
        {
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            foreach (var view in new[] { b.CustomTitle, b.View })
            {
                if (view != null)
                {
                    (view.Parent as ViewGroup)?.RemoveView(view);
                    root.AddView(view);
                }
            }
            if (b.ListAdapter != null)
            {
                var list = new ListView(Context) { Id = Android.Resource.Id.List, ChoiceMode = ChoiceMode.Single, Adapter = b.ListAdapter };
                if (b.CheckedItem >= 0)
                {
                    list.SetItemChecked(b.CheckedItem, true);
                }
                list.ItemClick += (sender, e) =>
                {
                    list.SetItemChecked(e.Position, true);
                    b.ListHandler?.Invoke(this, new DialogClickEventArgs(e.Position));
                };
                root.AddView(list);
            }
            var bar = new LinearLayout(Context) { Orientation = Orientation.Horizontal, Id = Android.Resource.Id.ButtonPanel };
            foreach (var (which, id) in new[] { (-3, Android.Resource.Id.Button3), (-2, Android.Resource.Id.Button2), (-1, Android.Resource.Id.Button1) })
            {
                b.Buttons.TryGetValue(which, out var spec);
                var button = _buttons[which] = new DialogButton(Context, this, which, spec.Handler) { Id = id, Text = spec.Text ?? "" };
                button.Visibility = string.IsNullOrEmpty(spec.Text) ? ViewStates.Gone : ViewStates.Visible;
                bar.AddView(button);
            }
            root.AddView(bar);
            SetContentView(root);
            SetCancelable(b.Cancelable);
        }

        private sealed class DialogButton : Button, View.IOnClickListener
        {
            private readonly AlertDialog _dialog;
            private readonly int _which;
            private readonly EventHandler<DialogClickEventArgs> _handler;

            public DialogButton(Context context, AlertDialog dialog, int which, EventHandler<DialogClickEventArgs> handler) : base(context)
            {
                _dialog = dialog;
                _which = which;
                _handler = handler;
                SetOnClickListener(this);
            }

            public void OnClick(View v)
            {
                _handler?.Invoke(_dialog, new DialogClickEventArgs(_which));
                _dialog.Dismiss();
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly int _theme;
            internal readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
            internal View CustomTitle, View;
            internal bool Cancelable = true;
            internal IListAdapter ListAdapter;
            internal int CheckedItem = -1;
            internal EventHandler<DialogClickEventArgs> ListHandler;

            public Builder(Context context, int themeResId)
            {
                _context = context;
                _theme = themeResId;
            }

            public Builder SetCustomTitle(View customTitleView) => Set(() => CustomTitle = customTitleView);
            public Builder SetView(View view) => Set(() => View = view);
            public Builder SetCancelable(bool cancelable) => Set(() => Cancelable = cancelable);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => Buttons[-1] = (text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => Buttons[-2] = (text, handler));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => Buttons[-3] = (text, handler));

            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Set(() =>
            {
                ListAdapter = adapter;
                CheckedItem = checkedItem;
                ListHandler = handler;
            });

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context, _theme);
                dialog.Build(this);
                return dialog;
            }

            private Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }
}
