// Stand-in for the numeric up-down controls of Xceed's WPF toolkit (Xceed.Wpf.Toolkit), which NuGet
// does not serve here. It holds only what DORBETEC.Controls and SolriRex call: a text box with a
// nullable Value kept within Minimum and Maximum, a ValueChanged routed event, typed text turned
// into Value through ConvertTextToValue and OnTextChanged, and Up and Down keys that step Value.
namespace Xceed.Wpf.Toolkit
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public abstract class NumericUpDown<T> : TextBox where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(T?), typeof(NumericUpDown<T>), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(T?), typeof(NumericUpDown<T>), new FrameworkPropertyMetadata(null));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(NumericUpDown<T>));

        /// <summary>
        /// Set while Value writes the text, so that the text is not read back into Value.
        /// </summary>
        private bool writingText;

        /// <summary>
        /// Set while typed text becomes Value, so that the text stays as typed.
        /// </summary>
        private bool readingText;
        private string previousText = string.Empty;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Parses typed text: empty text gives no value, text that is no number keeps the value.
        /// </summary>
        protected virtual T? ConvertTextToValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            T parsed;
            return TryParse(text, out parsed) ? Clamp(parsed) : Value;
        }

        /// <summary>
        /// Called with the text before and after each edit; the new text becomes Value.
        /// </summary>
        protected virtual void OnTextChanged(string oldValue, string newValue)
        {
            Value = ConvertTextToValue(newValue);
        }

        protected abstract bool TryParse(string text, out T value);

        protected abstract T Step(T value, int steps);

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            string oldText = previousText;
            previousText = Text;
            if (!writingText)
            {
                readingText = true;
                OnTextChanged(oldText, Text);
                readingText = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Value = Clamp(Step(Value ?? default(T), e.Key == Key.Up ? 1 : -1));
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            WriteText(Value);
        }

        private T Clamp(T value)
        {
            if (Minimum.HasValue && value.CompareTo(Minimum.Value) < 0)
            {
                return Minimum.Value;
            }
            if (Maximum.HasValue && value.CompareTo(Maximum.Value) > 0)
            {
                return Maximum.Value;
            }
            return value;
        }

        private void WriteText(T? value)
        {
            writingText = true;
            Text = value.HasValue ? Convert.ToString(value.Value, CultureInfo.CurrentCulture) : string.Empty;
            writingText = false;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (NumericUpDown<T>)d;
            if (!upDown.readingText)
            {
                upDown.WriteText((T?)e.NewValue);
            }
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    public class IntegerUpDown : NumericUpDown<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

        protected override int Step(int value, int steps)
        {
            return value + steps;
        }
    }

    public class DoubleUpDown : NumericUpDown<double>
    {
        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        protected override double Step(double value, int steps)
        {
            return value + steps;
        }
    }
}
