/*
 * Binds a command to double taps on a view. The view's touch events are fed to a gesture detector,
 * whose double-tap event runs the bound command when the command can execute. The command is set
 * one-way from the binding source, and disposal unhooks both the touch and the double-tap
 * handlers.
 */
using System;
using System.Windows.Input;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid
{
	public class ViewDoubleTapBinding : MvxAndroidTargetBinding
	{
		Android.Views.View View => (Android.Views.View)Target;

		ICommand _command;
		GestureDetector _gestureDetector;

		public ViewDoubleTapBinding(Android.Views.View view) : base(view)
		{
			_gestureDetector = new GestureDetector(view.Context, new DoubleTapListener());
			_gestureDetector.DoubleTap += OnDoubleTap;

			view.Touch += OnTouch;
		}

		public override MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.OneWay; }
		}

		public override Type TargetType
		{
			get { return typeof(ICommand); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			// A value that is not a command sets the command to null, which turns double taps into
			// no-ops.
			_command = value as ICommand;
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (View != null)
				{
					View.Touch -= OnTouch;
				}

				if (_gestureDetector != null)
				{
					_gestureDetector.DoubleTap -= OnDoubleTap;
				}
			}
			
			base.Dispose(isDisposing);
		}

		void OnDoubleTap(object sender, GestureDetector.DoubleTapEventArgs e)
		{
			// A null or non-executable command makes the double tap do nothing. The command is
			// always called with a null parameter.
			if (_command == null || !_command.CanExecute(null))
			{
				return;
			}

			_command.Execute(null);
		}

		void OnTouch(object sender, View.TouchEventArgs e)
		{
			_gestureDetector.OnTouchEvent(e.Event);
			// The args start handled; clearing it lets the view's own click, long press and scroll run.
			e.Handled = false;
		}

		class DoubleTapListener : GestureDetector.SimpleOnGestureListener
		{
			/// <summary>
			/// OnDown must return true, or the detector drops the rest of the gesture and never
			/// reports the double tap.
			/// </summary>
			public override bool OnDown(MotionEvent e)
			{
				return true;
			}

			public override bool OnDoubleTap(MotionEvent e)
			{
				return true;
			}
		}
	}
}
