/*
 * A control that edits an IP address as four octet text boxes and exposes the joined dotted string
 * through the IpAddress dependency property. Setting IpAddress from outside splits the string into
 * the boxes. Editing a box strips non-digits, clamps the value to 255 and rebuilds IpAddress from
 * all four boxes. Key handling moves focus between the boxes so typing and arrow keys flow across
 * them like a single field.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriRex.View {
    /// <summary>
    /// Interaction logic for IpAddressControl.xaml
    /// </summary>
    public partial class IpAddressControl : UserControl {

        /// <summary>
        /// Defaults to null; assigned in the static constructor together with its change callback.
        /// </summary>
        public static readonly DependencyProperty IpAddressProperty;

        static IpAddressControl() {
            IpAddressProperty = DependencyProperty.Register("IpAddress", typeof(string), typeof(IpAddressControl),
                new UIPropertyMetadata(null, OnIpAddressChanged));

            // With Local navigation mode, tab order among the octet boxes is resolved within this
            // control.
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(IpAddressControl),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        public IpAddressControl() {
            InitializeComponent();
        }

        public string IpAddress {
            get { return (string)GetValue(IpAddressProperty); }
            set { SetValue(IpAddressProperty, value); }
        }

        public static void OnIpAddressChanged(object sender, DependencyPropertyChangedEventArgs ea) {
            IpAddressControl ipControl = (sender as IpAddressControl);

            if (ipControl != null) {
                string ipAddress = ea.NewValue as string;
                string[] parts = (ipAddress ?? string.Empty).Split('.');
                if (parts.Length == 4) {
                    ipControl.txtOctet1.Text = parts[0];
                    ipControl.txtOctet2.Text = parts[1];
                    ipControl.txtOctet3.Text = parts[2];
                    ipControl.txtOctet4.Text = parts[3];
                }
            }
        }

        void TextOctet_GotFocus(object sender, RoutedEventArgs e) {
            TextBox txtBox = (TextBox)sender;
            txtBox.SelectAll();
        }

        void Octet_TextChanged(object sender, TextChangedEventArgs e) {
            string text = string.Empty;
            // Splitting on an empty pattern yields single characters (plus empty strings), and
            // each one containing a non-digit is dropped. For example, "2a5" becomes "25".
            string[] parts = Regex.Split(((TextBox)sender).Text, string.Empty);

            foreach (string part in parts) {
                if (!Regex.IsMatch(part, "[^0-9]")) {
                    text += part;
                }
            }

            if (string.IsNullOrWhiteSpace(text)) {
                text = string.Empty;
            } else {
                // Parsing also removes leading zeros. For example, "007" becomes "7" and "300" is
                // clamped to "255".
                int value = int.Parse(text);
                if (value > 255) {
                    text = "255";
                } else {
                    text = value.ToString();
                }
            }

            ((TextBox)sender).Text = text;

            // IpAddress is rebuilt after every edit, so it tracks each keystroke.
            UpdateIpAddress();
        }

        void UpdateIpAddress() {
            // An empty box leaves an empty segment. For example, "10", "", "0" and "1" give
            // "10..0.1".
            IpAddress = txtOctet1.Text + "." + txtOctet2.Text + "." + txtOctet3.Text + "." + txtOctet4.Text;
        }

        // Select Next Control on text input (=Tab)
        void SelectNextTextBox(object sender, KeyEventArgs e) {
            // Checks run in order, and each branch that acts marks the key handled and returns, so
            // at most one focus move happens per key.
            TextBox txtBox = (TextBox)sender;

            // don't leave textbox with wrong characters
            if ((e.Key != Key.OemPeriod) && (txtBox.Text.Length > 0)) {
                // Only the last character is checked. If it is not a digit and the key is not a
                // period, the key is swallowed so focus stays in the box.
                String incorrect = txtBox.Text[txtBox.Text.Length - 1].ToString();
                if (Regex.IsMatch(incorrect, "[^0-9]")) {
                    e.Handled = true;
                    return;
                }
            }

            // jump to next textbox
            if (e.Key == Key.Decimal || (e.Key == Key.OemPeriod) || ((txtBox.Text.Length == 3) && (txtBox.CaretIndex == txtBox.Text.Length) && (txtBox.Name != "txtOctet4"))) {
                // Moves right on a period, on the keypad decimal, or when the box holds three
                // characters with the caret at the end. For example, after "192" is typed, focus
                // moves to the next box; the fourth box never auto-advances.
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Right);
                UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
                if (elementWithFocus != null) {
                    elementWithFocus.MoveFocus(request);
                }
                e.Handled = true;
                return;
            }

            // jump if cursor is at end of textbox
            if (e.Key == Key.Right || (e.Key == Key.OemPeriod)) {
                // In the fourth box this block does nothing, so the arrow keeps its normal caret
                // behaviour.
                if (txtBox.Name != "txtOctet4") {
                    if (txtBox.CaretIndex != txtBox.Text.Length) {
                        return;
                    }

                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Right);
                    UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
                    if (elementWithFocus != null) {
                        elementWithFocus.MoveFocus(request);
                    }
                    e.Handled = true;
                    return;
                }
            }

            // leftarrow: jump if cursor is at beginning of textbox
            if ((e.Key == Key.Left) && (txtBox.Name != "txtOctet1")) {
                // The left arrow moves to the previous box only when the caret is at position 0;
                // otherwise it moves the caret within the box.
                if (txtBox.CaretIndex != 0) {
                    return;
                }

                TraversalRequest focusrequest = new TraversalRequest(FocusNavigationDirection.Left);
                UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
                if (elementWithFocus != null) {
                    elementWithFocus.MoveFocus(focusrequest);
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// An empty octet is filled with "0" when focus leaves, so the rebuilt address has no empty
        /// segment for this box.
        /// </summary>
        private void TextOctet1_LostFocus(object sender, RoutedEventArgs e) {
            if (string.IsNullOrWhiteSpace(((TextBox)sender).Text)) {
                ((TextBox)sender).Text = "0";
            }
            
            UpdateIpAddress();
        }
    }
}
