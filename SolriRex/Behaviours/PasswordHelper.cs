/*
 * Lets a PasswordBox's text take part in data binding through an attached Password property,
 * because the box's own Password is not a dependency property. Setting Attach to true subscribes
 * the box's PasswordChanged event, so typing copies the text into the attached property. A change
 * to the attached property, such as one from a binding, is written into the box. The IsUpdating
 * flag marks the copy that comes from the box, so that copy is not written straight back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolriRex.Behaviours {
    public static class PasswordHelper {
        // Attached element
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                "Password",
                typeof (String),
                typeof (PasswordHelper),
                new FrameworkPropertyMetadata(String.Empty, OnPasswordPropertyChanged));

        /// <summary>
        /// False by default; its callback adds or removes the PasswordChanged subscription when the
        /// value flips.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached(
                "Attach",
                typeof (Boolean),
                typeof (PasswordHelper),
                new PropertyMetadata(false, Attach));

        /// <summary>
        /// Private per-element flag that is true only while PasswordChanged is copying the box's
        /// text into the attached property.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof (Boolean), typeof (PasswordHelper));

        /// <summary>
        /// Static, so it is shared by every box using this helper; each handler reassigns it from
        /// its sender before use.
        /// </summary>
        private static PasswordBox passwordBox;

        public static void SetAttach(DependencyObject dp, Boolean value) {
            dp.SetValue(AttachProperty, value);
        }

        public static Boolean GetAttach(DependencyObject dp) {
            return (Boolean)dp.GetValue(AttachProperty);
        }

        public static String GetPassword(DependencyObject dp) {
            return (String)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, String value) {
            dp.SetValue(PasswordProperty, value);
        }

        private static Boolean GetIsUpdating(DependencyObject dp) {
            return (Boolean)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, Boolean value) {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            passwordBox = sender as PasswordBox;
            // Unsubscribing first and resubscribing afterwards leaves exactly one subscription. It
            // also stops the write to the box's Password below from re-entering PasswordChanged.
            // Because of this, a box becomes subscribed after any value change, whatever Attach
            // holds.
            passwordBox.PasswordChanged -= PasswordChanged;

            // Skips writing back when the change started from the box itself, so the box's own
            // text is not reassigned.
            if (!GetIsUpdating(passwordBox)) {
                passwordBox.Password = (String)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            passwordBox = sender as PasswordBox;

            if (passwordBox == null) {
                return;
            }

            // The old value is unsubscribed before the new one is subscribed, so a false-to-true
            // change adds one handler and true-to-false removes it.
            if ((Boolean)e.OldValue) {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((Boolean)e.NewValue) {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e) {
            passwordBox = sender as PasswordBox;
            // The flag is set around the write, so OnPasswordPropertyChanged sees it and leaves
            // the box untouched.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
