// Stand-in for ComboBoxEdit of DevExpress' WPF editors (DevExpress.Xpf.Editors), which NuGet does
// not serve here. It holds only what DORBETEC.Controls calls: an editable ComboBox whose EditValue
// follows what is typed or picked, and whose Items are the ComboBox's own.
namespace DevExpress.Xpf.Editors
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    public class ComboBoxEdit : ComboBox
    {
        private bool itemsChanging;

        /// <summary>
        /// Identifies the <see cref="EditValue"/> dependency property. Registered with
        /// FrameworkPropertyMetadata, so derived controls can override its metadata.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue",
            typeof(object),
            typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public ComboBoxEdit()
        {
            IsEditable = true;
        }

        /// <summary>
        /// Gets or sets the edited value: the item picked, or the text typed.
        /// </summary>
        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
            {
                EditValue = SelectedItem;
            }
        }

        /// <summary>
        /// When the selected item leaves Items, WPF clears Text within this call; that is no typed
        /// text, so EditValue keeps its value and the text shows it again.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            itemsChanging = true;
            base.OnItemsChanged(e);
            itemsChanging = false;
            ShowEditValue();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Typed text becomes the value, unless it already shows the value.
            if (e.Property == TextProperty && !itemsChanging && Text != ValueText(EditValue))
            {
                EditValue = Text;
            }
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxEdit)d).ShowEditValue();
        }

        /// <summary>
        /// Shows EditValue as the text, unless the text already shows it.
        /// </summary>
        private void ShowEditValue()
        {
            string text = ValueText(EditValue);
            if (Text != text)
            {
                Text = text;
            }
        }

        private static string ValueText(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
