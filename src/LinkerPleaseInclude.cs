/*
 * Holds methods that subscribe to events and read or set properties on Android widgets,
 * INotifyCollectionChanged and ICommand. In MvvmCross projects, such a class keeps these members
 * referenced in code so the Xamarin linker does not strip members that bindings reach only by
 * reflection. The handler bodies only need to name the members they touch.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Widget;

namespace AppCoreUI.Droid
{
#pragma warning disable 0067
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            button.Click += (s, e) => button.Text = button.Text + "";
            button.Selected = false;
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
        }

        public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => text.Text = text.Text + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
        }

        public void Include(SeekBar sb)
        {
            // Touches both the ProgressChanged event and the Progress property.
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

        public void Include(ImageButton button)
        {
            button.Selected = false;
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged +=
                (s, e) => { var test = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}"; };
        }

        public void Include(ToggleButton tb)
        {
            tb.CheckedChange += (sender, e) => tb.Text = tb.Text;
        }

        public void Include(ICommand command)
        {
            // Keeps both the CanExecuteChanged event and ToString referenced.
            command.CanExecuteChanged += (sender, e) => { var test = command.ToString(); };
        }

        public void Include(TableRow row)
        {
            row.Visibility = Android.Views.ViewStates.Gone;
        }

        public void Include(EditText text)
        {
            text.Hint = "";
        }
    }
#pragma warning restore 0067
}
