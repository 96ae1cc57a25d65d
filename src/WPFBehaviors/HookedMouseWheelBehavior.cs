/*
 * Catches mouse wheel messages for the current UI thread through a Win32 WH_GETMESSAGE hook, so
 * the attached element learns of wheel turns in any window of that thread. Each wheel message
 * taken off the queue runs the up or down command if it can execute, then raises MouseWheelUp or
 * MouseWheelDown on the element. IsEnabled sets and removes the hook. Its value is coerced to
 * false while neither command can execute, and each command's CanExecuteChanged event runs that
 * coercion again. Detaching sets IsEnabled to false to take the hook down.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FTM.Shared.Controls.WPFBehaviors
{
    public class HookedMouseWheelBehavior:Behavior<UIElement>
    {
        /// <summary>
        /// Held for the life of the behavior so that the delegate whose pointer goes to
        /// SetWindowsHookEx stays reachable and is not collected while the hook is live.
        /// </summary>
        private readonly Win32Utils.HookProc _hookProc;
        /// <summary>
        /// Handle from SetWindowsHookEx, or IntPtr.Zero while no hook is set; it is also passed to
        /// CallNextHookEx.
        /// </summary>
        private IntPtr _hHook = IntPtr.Zero;

        public static readonly RoutedEvent MouseWheelUpEvent = EventManager.RegisterRoutedEvent(
          "MouseWheelUp", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HookedMouseWheelBehavior));

        public static readonly RoutedEvent MouseWheelDownEvent = EventManager.RegisterRoutedEvent(
          "MouseWheelDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HookedMouseWheelBehavior));

        /// <summary>
        /// Defaults to false, so no hook is set until IsEnabled is turned on.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled), typeof(bool), typeof(HookedMouseWheelBehavior),
            new PropertyMetadata(false, OnIsEnabledPropertyChanged, CoerceIsEnabledValue));

        public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register(
             nameof(UpCommand), typeof(ICommand), typeof(HookedMouseWheelBehavior), new PropertyMetadata(OnUpCommandPropertyChanged));

        public static readonly DependencyProperty DownCommandProperty = DependencyProperty.Register(
             nameof(DownCommand), typeof(ICommand), typeof(HookedMouseWheelBehavior), new PropertyMetadata(OnDownCommandPropertyChanged));
        /// <summary>
        /// Cached CanExecute results that the coercion reads; they start true, and a null command
        /// also counts as true.
        /// </summary>
        private bool _canExecuteUpCommand = true;

        private bool _canExecuteDownCommand = true;

        public HookedMouseWheelBehavior()
        {
            _hookProc = MouseHookProc;
        }

        protected override void OnDetaching()
        {
            IsEnabled = false;
            base.OnDetaching();
        }

        /// <summary>
        /// Messages with a negative nCode are only passed on. Only messages being removed from the
        /// queue count, so a wheel message that is first peeked and later removed fires once.
        /// </summary>
        private IntPtr MouseHookProc(int nCode, UIntPtr wParam, IntPtr lParam)
        {
            var hookMsg = Marshal.PtrToStructure<Win32Utils.MSG>(lParam);
            if (nCode >= 0 && hookMsg.message == (uint)Win32Utils.WM.MOUSEWHEEL && wParam.ToUInt64() == 1 /*PM_REMOVE*/)
            {
                // The high word of the message's wParam is the wheel delta. Read as a signed
                // short, a positive delta takes the up branch, and 0 or a negative delta takes the
                // down branch. Example: 120 goes up, while 0xFF88 reads as -120 and goes down.
                var wheelDelta = Win32Utils.HIWORD(hookMsg.wParam);
                if ((short)wheelDelta > 0)
                    OnMouseWheelUp();
                else
                    OnMouseWheelDown();
            }

            // Every message, handled or not, goes on to the next hook in the chain.
            return Win32Utils.CallNextHookEx(_hHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// These Add and Remove pairs follow the attached event pattern so that XAML can attach
        /// handlers; the element must be a UIElement or the cast throws.
        /// </summary>
        public static void AddMouseWheelUpHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(MouseWheelUpEvent, handler);
        }

        public static void RemoveMouseWheelUpHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(MouseWheelUpEvent, handler);
        }

        public static void AddMouseWheelDownHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(MouseWheelDownEvent, handler);
        }

        public static void RemoveHookedMouseWheelDownHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(MouseWheelDownEvent, handler);
        }
        #region IsEnabled Property
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// IsEnabled stays true only when it is requested and at least one command can execute.
        /// Example: if UpCommand cannot execute and DownCommand is null, the down flag is true and
        /// the hook stays. If both are set and neither can execute, the value is coerced to false
        /// and the hook is removed; WPF keeps the requested value, so a later coercion turns it
        /// back on.
        /// </summary>
        private static object CoerceIsEnabledValue(DependencyObject d, object baseValue)
        {
            var target = (HookedMouseWheelBehavior)d;
            var tryEnabled = (bool)baseValue;
            var areCommandsEnabled = target._canExecuteUpCommand || target._canExecuteDownCommand;
            return areCommandsEnabled && tryEnabled;
        }

        /// <summary>
        /// WPF calls this only when the effective value changes, so no second hook is set and a
        /// repeated false does not unhook a zero handle.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (HookedMouseWheelBehavior)d;
            if ((bool)e.NewValue)
            {
                target._hHook = Win32Utils.SetWindowsHookEx(
                    (int)Win32Utils.WH.GETMESSAGE,
                    target._hookProc,
                    IntPtr.Zero,
                    Win32Utils.GetCurrentThreadId());
            }
            else
            {
                Win32Utils.UnhookWindowsHookEx(target._hHook);
                target._hHook = IntPtr.Zero;
            }
        }
        #endregion //IsEnabled Property

        #region custom command for MouseWheelUp
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }

        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one, then
        /// refreshes only the up flag and coerces IsEnabled again.
        /// </summary>
        private static void OnUpCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (HookedMouseWheelBehavior)d;

            var oldCommand = (ICommand)e.OldValue;
            var newCommand = (ICommand)e.NewValue;

            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= target.UpCommand_CanExecuteChanged;

            if (newCommand != null)
                newCommand.CanExecuteChanged += target.UpCommand_CanExecuteChanged;

            target.UpdateIsEnabled(recheckCanExecuteUpCommand: true, recheckCanExecuteDownCommand: false);
        }

        private void UpCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            UpdateIsEnabled(recheckCanExecuteUpCommand: true, recheckCanExecuteDownCommand: false);
        }

        #endregion //custom command for MouseWheelUp

        #region custom command for MouseWheelDown
        public ICommand DownCommand
        {
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }

        private static void OnDownCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (HookedMouseWheelBehavior)d;

            var oldCommand = (ICommand)e.OldValue;
            var newCommand = (ICommand)e.NewValue;

            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= target.DownCommand_CanExecuteChanged;

            if (newCommand != null)
                newCommand.CanExecuteChanged += target.DownCommand_CanExecuteChanged;

            target.UpdateIsEnabled(recheckCanExecuteUpCommand: false, recheckCanExecuteDownCommand: true);
        }

        private void DownCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            UpdateIsEnabled(recheckCanExecuteUpCommand: false, recheckCanExecuteDownCommand: true);
        }

        #endregion //custom command for MouseWheelDown

        /// <summary>
        /// The command runs, if it can execute, before the routed event, then the requery makes
        /// CanExecute be checked again, which can coerce IsEnabled.
        /// </summary>
        protected virtual void OnMouseWheelUp()
        {
            if (UpCommand?.CanExecute(null) ?? false)
                UpCommand.Execute(null);
            AssociatedObject.RaiseEvent(new RoutedEventArgs(MouseWheelUpEvent, this));
            CommandManager.InvalidateRequerySuggested();
        }

        protected virtual void OnMouseWheelDown()
        {
            if (DownCommand?.CanExecute(null) ?? false)
                DownCommand.Execute(null);
            AssociatedObject.RaiseEvent(new RoutedEventArgs(MouseWheelDownEvent, this));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Only the flags asked for are read again, each through CanExecute(null); CoerceValue then
        /// applies them to IsEnabled.
        /// </summary>
        private void UpdateIsEnabled(bool recheckCanExecuteUpCommand, bool recheckCanExecuteDownCommand)
        {
            if (recheckCanExecuteUpCommand)
                _canExecuteUpCommand = UpCommand?.CanExecute(null) ?? true;

            if (recheckCanExecuteDownCommand)
                _canExecuteDownCommand = DownCommand?.CanExecute(null) ?? true;

            CoerceValue(IsEnabledProperty);
        }
    }
}
