/*
 * Keeps a PasswordBox's text and the attached SecureString Password in step in both directions
 * while IsEnabled is true on the box. Enabling copies the box's current SecurePassword into
 * Password and subscribes to PasswordChanged, so each edit writes a fresh copy that two-way
 * binding carries to the source. A source value flows back through OnPasswordPropertyChanged,
 * which assigns the text with the handler unhooked so the assignment does not echo back as another
 * Password change. Setting IsEnabled to false removes the PasswordChanged handler.
 */
using FTM.Shared.Controls.WPFExtensions;
using FTM.Shared.Helpers;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFAttachedProperties
{
    public static class PasswordBoxAttachedProperties
    {
        #region IsPasswordBoxEnabled Property

        /// <summary>
        /// Attached switch for the synchronisation; the change callback casts the target to
        /// PasswordBox, so setting it on any other element throws InvalidCastException.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(PasswordBoxAttachedProperties),
            new PropertyMetadata(OnIsEnabledPropertyChanged));

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)d;

            if ((bool)e.NewValue)
            {
                // Seeds Password with text already typed before the switch was turned on; the
                // resulting OnPasswordPropertyChanged call finds equal text and leaves the box
                // alone.
                SetPassword(passwordBox, passwordBox.SecurePassword);

                if (passwordBox.IsKeyboardFocused)
                    SetCaretPosToEnd(passwordBox);

                AttachPasswordChanged(passwordBox);
            }
            else
            {
                DetachPasswordChanged(passwordBox);
            }
        }

        #endregion

        #region EnableIsChanged-related methods

        private static void AttachPasswordChanged(PasswordBox passwordBox)
        {
            // Detached first, so the handler is attached once however often this runs.
            passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
            passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
        }

        private static void DetachPasswordChanged(PasswordBox passwordBox)
        {
            passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
        }

        /// <summary>
        /// Every edit replaces Password with a new SecurePassword copy rather than changing the
        /// stored one.
        /// </summary>
        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            SetPassword(passwordBox, passwordBox.SecurePassword);
        }

        #endregion

        #region Password Property

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding push box edits back to the source without
        /// setting Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(SecureString), typeof(PasswordBoxAttachedProperties),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        public static SecureString GetPassword(DependencyObject obj) => (SecureString)obj.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject obj, SecureString value) => obj.SetValue(PasswordProperty, value);

        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)d;
            // Converted to plain text so it can be compared with, and assigned to, the box's
            // Password.
            var password = SecureStringHelper.DangerousSecureStringToString((SecureString)e.NewValue);

            // A value that already holds the box's own text is not written back; SecurePassword
            // returns a new copy on each call, so the text is compared, not the instance.
            if (passwordBox.Password != password)
            {
                // Unhooked so the assignment below does not raise PasswordChanged into SetPassword
                // while this change is still being handled.
                DetachPasswordChanged(passwordBox);

                try
                {
                    passwordBox.Password = password;

                    if (passwordBox.IsKeyboardFocused)
                        SetCaretPosToEnd(passwordBox);
                }
                finally
                {
                    // Reattached in finally so tracking resumes even if the assignment throws.
                    AttachPasswordChanged(passwordBox);
                }
            }
        }

        #endregion

        /// <summary>
        /// Selection start at the text length with zero length puts the caret after the last
        /// character; a null SecurePassword gives position 0.
        /// </summary>
        private static void SetCaretPosToEnd(PasswordBox passwordBox) => passwordBox.SetSelection(passwordBox.SecurePassword?.Length ?? 0, 0);
    }
}
