namespace DORBETEC.Controls.History
{
    using System;
    using System.Windows;
    using DevExpress.Xpf.Editors;

    public class HistoryTextBox : ComboBoxEdit
    {
        /// <summary>
        /// Identifies the <see cref="MaxItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxItemsProperty;

        static HistoryTextBox()
        {
            MaxItemsProperty = DependencyProperty.Register("MaxItems", typeof(int), typeof(HistoryTextBox), new UIPropertyMetadata(5));
            // The control takes its look from a style keyed by HistoryTextBox in the theme
            // resources. MaxItems defaults to 5.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HistoryTextBox), new FrameworkPropertyMetadata(typeof(HistoryTextBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public int MaxItems
        {
            get { return (int)GetValue(MaxItemsProperty); }
            set { SetValue(MaxItemsProperty, value); }
        }

        /// <summary>
        /// Keeps Items as a most-recent-first list. A new non-empty EditValue goes to index 0,
        /// dropping the last item when the count equals MaxItems. A value already present moves to
        /// index 0, so the count does not grow. Example with MaxItems 5 and items e,d,c,b,a:
        /// memorizing "f" gives f,e,d,c,b; memorizing "c" gives c,e,d,b,a.
        /// </summary>
        public void MemorizeCurrentSelection()
        {
            // Contains and Remove use Equals, so for string values matching is exact and
            // case-sensitive.
            if (null != this.EditValue && this.EditValue.ToString() != "" && !(this.Items.Contains(this.EditValue)))
            {
                if (this.Items.Count == MaxItems)
                {
                    this.Items.RemoveAt(this.Items.Count - 1);
                }

                this.Items.Insert(0, this.EditValue);
            }
            else if (this.Items.Contains(this.EditValue))
            {
                this.Items.Remove(this.EditValue);
                this.Items.Insert(0, this.EditValue);
            }
        }
    }
}

namespace DORBETEC.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class ParameterChannel : Control
    {
        /// <summary>
        /// Identifies the <see cref="Channels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChannelsProperty;

        static ParameterChannel()
        {
            ChannelsProperty = DependencyProperty.Register("Channels", typeof(ObservableCollection<Channel>), typeof(ParameterChannel), new FrameworkPropertyMetadata(new ObservableCollection<Channel>()));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParameterChannel), new FrameworkPropertyMetadata(typeof(ParameterChannel)));
        }

        /// <summary>
        /// Gives each control its own channel list, so channels added to one do not show in the
        /// others through the shared default value.
        /// </summary>
        public ParameterChannel()
        {
            SetCurrentValue(ChannelsProperty, new ObservableCollection<Channel>());
        }

        /// <summary>
        /// Gets or sets the channel list
        /// </summary>
        public ObservableCollection<Channel> Channels
        {
            get { return (ObservableCollection<Channel>)GetValue(ChannelsProperty); }
            set { SetValue(ChannelsProperty, value); }
        }
    }

    public class Channel
    {
    }
}

namespace DORBETEC.Controls.CustomControlExtensions
{
    using Xceed.Wpf.Toolkit;
    using System.Windows.Input;

    /// <summary>
    /// A NumericUpDown control which allows you to select int numbers.
    /// </summary>
    public class ExtraIntegerUpDown : IntegerUpDown
    {
        public ExtraIntegerUpDown() : base()
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Up and Down skip the base handling entirely and stay unhandled, so they do not step
            // the value in this control.
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // If the keypress was to shift focus, dont handle it.
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Clamps a parsable value into [Minimum, Maximum] before the base parse. Unparsable text
        /// passes through unchanged for the base to handle. With Minimum 0 and Maximum 100, "150"
        /// becomes "100" and "-5" becomes "0". Maximum is checked after Minimum, so if Minimum
        /// exceeds Maximum, Maximum wins: with 10 and 5, "3" becomes "5".
        /// </summary>
        protected override int? ConvertTextToValue(string text)
        {
            int parsedText = 0;
            string valueToSet = text;

            if (int.TryParse(text, out parsedText))
            {
                if (this.Minimum != null)
                {
                    if (parsedText < this.Minimum.Value)
                    {
                        valueToSet = this.Minimum.Value.ToString();
                    }
                }

                if (this.Maximum != null)
                {
                    if (parsedText > this.Maximum.Value)
                    {
                        valueToSet = this.Maximum.Value.ToString();
                    }
                }
            }

            return base.ConvertTextToValue(valueToSet);
        }

        /// <summary>
        /// Applies the same clamp to the text handed to the base, so the base sees the clamped text
        /// rather than what was typed.
        /// </summary>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            int parsedText = 0;
            string valueToSet = newValue;

            if (int.TryParse(newValue, out parsedText))
            {
                if (this.Minimum != null)
                {
                    if (parsedText < this.Minimum.Value)
                    {
                        valueToSet = this.Minimum.Value.ToString();
                    }
                }

                if (this.Maximum != null)
                {
                    if (parsedText > this.Maximum.Value)
                    {
                        valueToSet = this.Maximum.Value.ToString();
                    }
                }
            }

            base.OnTextChanged(oldValue, valueToSet);
        }
    }
}

namespace DORBETEC.Controls.CustomControlExtensions
{
    using Xceed.Wpf.Toolkit;
    using System.Windows.Input;

    /// <summary>
    /// A NumericUpDown control which allows you to select double numbers.
    /// </summary>
    public class ExtraDoubleUpDown : DoubleUpDown
    {
        public ExtraDoubleUpDown() : base()
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Same rule as ExtraIntegerUpDown: Up and Down bypass the base handling.
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // If the keypress was to shift focus, dont handle it.
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Same clamp as ExtraIntegerUpDown for double values. Both the parse and the limit written
        /// back use the current culture.
        /// </summary>
        protected override double? ConvertTextToValue(string text)
        {
            double parsedText = 0;
            string valueToSet = text;

            if (double.TryParse(text, out parsedText))
            {
                if (this.Minimum != null)
                {
                    if (parsedText < this.Minimum.Value)
                    {
                        valueToSet = this.Minimum.Value.ToString();
                    }
                }

                if (this.Maximum != null)
                {
                    if (parsedText > this.Maximum.Value)
                    {
                        valueToSet = this.Maximum.Value.ToString();
                    }
                }
            }

            return base.ConvertTextToValue(valueToSet);
        }

        /// <summary>
        /// Mirrors OnTextChanged of ExtraIntegerUpDown, including the Minimum-then-Maximum order.
        /// </summary>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            double parsedText = 0;
            string valueToSet = newValue;

            if (double.TryParse(newValue, out parsedText))
            {
                if (this.Minimum != null)
                {
                    if (parsedText < this.Minimum.Value)
                    {
                        valueToSet = this.Minimum.Value.ToString();
                    }
                }

                if (this.Maximum != null)
                {
                    if (parsedText > this.Maximum.Value)
                    {
                        valueToSet = this.Maximum.Value.ToString();
                    }
                }
            }

            base.OnTextChanged(oldValue, valueToSet);
        }
    }
}

namespace DORBETEC.Controls.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to its settings is synchronized across
        /// threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}

namespace DORBETEC.Controls.Resources
{
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first access and cached. Concurrent first calls can each build one,
                // and the last assignment is the one kept.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DORBETEC.Controls.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid IP address..
        /// </summary>
        public static string HistoryIpControlValidationErrorMessage
        {
            get
            {
                // A null resourceCulture makes the lookup use the current thread's
                // CurrentUICulture.
                return ResourceManager.GetString("HistoryIpControlValidationErrorMessage", resourceCulture);
            }
        }
    }
}

namespace DORBETEC.Controls.Properties
{
    using System;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.Resources;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DORBETEC.Controls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}

namespace DORBETEC.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Interaction logic for IPAddressControl.xaml
    /// </summary>
    public partial class IPAddressControl : UserControl
    {
        public static readonly DependencyProperty IPAddressProperty =
        DependencyProperty.Register("IPAddress", typeof(string), typeof(IPAddressControl), new UIPropertyMetadata(null, new PropertyChangedCallback(OnIPAddressChanged)));

        private byte[] ipAddress = new byte[4];

        public IPAddressControl()
        {
            InitializeComponent();
        }

        public string IPAddress
        {
            get { return (string)GetValue(IPAddressProperty); }
            set
            {
                SetValue(IPAddressProperty, value);
            }
        }

        static public void OnIPAddressChanged(
            object sender,
            DependencyPropertyChangedEventArgs ea
            )
        {
            IPAddressControl IPControl = sender as IPAddressControl;
            if (IPControl != null)
            {
                string strIP = ea.NewValue as string;
                string[] ipPieces = (strIP ?? string.Empty).Split('.');
                if (ipPieces.Length == 4)
                {
                    IPControl.txtOctet1.Text = ipPieces[0];
                    IPControl.txtOctet2.Text = ipPieces[1];
                    IPControl.txtOctet3.Text = ipPieces[2];
                    IPControl.txtOctet4.Text = ipPieces[3];
                }
            }
               
        }

        /// <summary>
        /// Handles mouse up, mouse capture and keyboard focus, so the whole octet is selected
        /// however the box is entered and typing replaces it. Because it also runs on every mouse
        /// up, clicking inside a focused box selects all instead of placing the caret.
        /// </summary>
        private void TextOctet_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }

        /// <summary>
        /// Keeps each octet a plain number from 0 to 255 as the user types, then republishes
        /// IPAddress. For example, "25a6" filters to "256" and is clamped to "255", "007" becomes
        /// "7", and a cleared box becomes "0". A digit run too long for int fails TryParse, which
        /// leaves result at 0, so the box becomes "0".
        /// </summary>
        private void Octet_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool textChanged = false;
            string newTextValue = string.Empty;
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            // Splitting on the empty string gives single characters plus empty strings at the
            // ends. The empty pieces pass the digit test and add nothing.
            string[] segment = Regex.Split(tb.Text, string.Empty);
            foreach (string c in segment)
                if (!Regex.IsMatch(c, @"[^0-9]"))
                    newTextValue += c;

            if (string.IsNullOrWhiteSpace(newTextValue))
            {
                newTextValue = "0";
                textChanged = true;
            }
            else
            {
                int result = -1;
                int.TryParse(newTextValue, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
                if (result > 255)
                {
                    newTextValue = "255";
                    textChanged = true;
                }
                else if (!newTextValue.Equals(result.ToString()))
                {
                    newTextValue = result.ToString();
                    textChanged = true;
                }
            }

            // When the filtered text differs, this assignment re-enters the handler. The second
            // pass finds a number already in canonical form and leaves it as is.
            tb.Text = newTextValue;
            // The caret is moved to the end only for a rewritten octet. Otherwise it stays where
            // the user put it.
            if (textChanged)
                tb.Select(tb.Text.Length, 0);

            UpdateIPAddress();
        }

        private void UpdateIPAddress()
        {
            this.IPAddress = this.txtOctet1.Text + "." + this.txtOctet2.Text + "." + this.txtOctet3.Text + "." + this.txtOctet4.Text;
        }

        private void SelectNextTextBox(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;

            // This runs on key up, after the character is already in the box. A typed period,
            // which Octet_TextChanged strips, jumps to the next octet. So does a third digit with
            // the caret at the end, except in the last box. The checks compare against the x:Name
            // values in IPAddressControl.xaml, so renaming a box changes this behaviour.
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod || (tb.Text.Length == 3 && tb.CaretIndex == tb.Text.Length && tb.Name != "txtOctet4"))
            {
                // Focus moves by direction, which follows the left-to-right order of the
                // horizontal StackPanel. The TextBlock separators take no focus.
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }

                e.Handled = true;
            }
            else if ((e.Key == Key.Right || e.Key == Key.OemPeriod) && tb.Name != "txtOctet4")
            {
                // Right moves on only from the end of the text, so inside an octet it still moves
                // the caret.
                if (tb.CaretIndex == tb.Text.Length)
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
                    UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                    if (keyboardFocus != null)
                    {
                        keyboardFocus.MoveFocus(tRequest);
                    }

                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Left && tb.Name != "txtOctet1")
            {
                // Left moves back only from position 0, mirroring the Right rule.
                if (tb.CaretIndex == 0)
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Left);
                    UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                    if (keyboardFocus != null)
                    {
                        keyboardFocus.MoveFocus(tRequest);
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Attached to all four octet boxes despite its name. It fills a blank octet with "0" and
        /// rebuilds IPAddress so it always has four parts.
        /// </summary>
        private void TextOctet1_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb != null)
            {
                if (string.IsNullOrWhiteSpace(tb.Text))
                {
                    tb.Text = "0";
                }
            }

            this.IPAddress = this.txtOctet1.Text + "." + this.txtOctet2.Text + "." + this.txtOctet3.Text + "." + this.txtOctet4.Text;
        }
    }

}

namespace DORBETEC.Controls.Helpers
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// It will allow WPF databind it to a property that contains the .Net property name of the embeded resource/resx file to load. 
    /// </summary>
    public class ResourcesAdapter : INotifyPropertyChanged
    {
        #region Private fields
        private object resource;
        private string resourceType;
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Gets the resource object instantiated from <see cref="ResourceType"/>.
        /// </summary>
        public object Resource { get { return resource; } }
        /// <summary>
        /// Set it to the .Net TypeName of the Resource File - where it is located under the Properties folder.
        /// Ex. MyAssembly.Properties.Resource
        /// </summary>
        public string ResourceType
        {
            set
            {
                resourceType = value;
                InstantiateResourceFile();
            }
            get
            {
                return resourceType;
            }
        }

        #region Invoke PropertyChanged Events
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Invoke PropertyChanges Events

        /// <summary>
        /// Forces the Resource File to Reload
        /// </summary>
        public void Reload()
        {
            // Creates a fresh instance and raises Resource so bindings re-read the strings, for
            // example after Messages.Culture changes.
            InstantiateResourceFile();
        }

        /// <summary>
        /// Instantiate Resource File Object and notifies that the object has been loaded in
        /// </summary>
        private void InstantiateResourceFile()
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and mscorlib. So ResourceType must name a type in this assembly, such as
            // "DORBETEC.Controls.Resources.Messages", or be assembly-qualified.
            Type resourceType = Type.GetType(this.ResourceType);
            // Looks only for a non-public parameterless instance constructor, like the internal
            // one on Messages and Resources. A type whose parameterless constructor is public is
            // not matched by this lookup.
            resource = resourceType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(null);
            // Raises "Resource", not "ResourceType", so bindings to Resource refresh on every set
            // of ResourceType and on Reload.
            OnPropertyChanged("Resource");
        }
    }
}

namespace DORBETEC.Controls
{
    using System.Windows;
    using DevExpress.Xpf.Editors;
    using System;
    using System.Globalization;
    using DORBETEC.Controls.Resources;

    public class HistoryIpControl : ComboBoxEdit
    {
        public static readonly DependencyProperty MaxItemsProperty;
        public static readonly DependencyProperty IsValidIpAddressProperty;

        static HistoryIpControl()
        {
            MaxItemsProperty = DependencyProperty.Register("MaxItems", typeof(int), typeof(HistoryIpControl), new UIPropertyMetadata(5));
            HistoryIpControl.IsValidIpAddressProperty = DependencyProperty.Register("IsValidIpAddress", typeof(bool), typeof(HistoryIpControl), new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HistoryIpControl), new FrameworkPropertyMetadata(typeof(HistoryIpControl)));
            // The default EditValue is the empty string, which matches the false default of
            // IsValidIpAddress. UpdateSourceTrigger.PropertyChanged makes bindings push every
            // keystroke, and ValueChanged recomputes validity on each change.
            EditValueProperty.OverrideMetadata(typeof(HistoryIpControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback(ValueChanged), null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));
        }

        #region "ValidationHandler"
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Read through GetValue as a string, so a non-string EditValue counts as invalid.
            var value = d.GetValue(HistoryIpControl.EditValueProperty) as string;

            if (string.IsNullOrEmpty(value))
            {
                d.SetValue(IsValidIpAddressProperty, false);
                return;
            }
            
            var valueSegments = value.Split(new char[] { '.' });

            // Each of the four pieces must be a plain number from 0 to 255.
            if (valueSegments.Length == 4 && Array.TrueForAll(valueSegments, s => byte.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out _)))
            {
                d.SetValue(IsValidIpAddressProperty, true);
            }
            else
            {
                d.SetValue(IsValidIpAddressProperty, false);
            }
        }
        #endregion "ValidationHandler"

        public bool IsValidIpAddress
        {
            get { return (bool)this.GetValue(HistoryIpControl.IsValidIpAddressProperty); }
            set { throw new Exception("An attempt to modify Read-Only property"); }
        }

        public int MaxItems
        {
            get { return (int)this.GetValue(MaxItemsProperty); }
            set { this.SetValue(MaxItemsProperty, value); }
        }
    }

}

namespace DORBETEC.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Shows a busy text together with a progress bar.
    /// </summary>
    public class ProgressIndicator : Control
    {
        #region Constants and Fields

        /// <summary>
        /// The default maximum used to convert progress values to percentage.
        /// </summary>
        private const double DefaultMaximum = 100;

        /// <summary>
        /// The dependency property for IndeterminateProgress instances.
        /// </summary>
        public static readonly DependencyProperty IndeterminateProgressProperty =
            DependencyProperty.Register(
                "IndeterminateProgress", 
                typeof(bool), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(default(bool)));

        /// <summary>
        /// The dependency property for ProgressMinimum instances.
        /// </summary>
        public static readonly DependencyProperty ProgressMinimumProperty =
            DependencyProperty.Register(
                "ProgressMinimum", 
                typeof(double), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(0.0));

        /// <summary>
        /// The dependency property for ProgressMaximum instances.
        /// </summary>
        public static readonly DependencyProperty ProgressMaximumProperty =
            DependencyProperty.Register(
                "ProgressMaximum", 
                typeof(double), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(DefaultMaximum));

        /// <summary>
        /// The dependency property for ProgressVisibility instances.
        /// </summary>
        public static readonly DependencyProperty ProgressVisibilityProperty =
            DependencyProperty.Register(
                "ProgressVisibility", 
                typeof(Visibility), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The dependency property for ProgressValue instances.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register(
                "ProgressValue", 
                typeof(double), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(0.0));

        /// <summary>
        /// The dependency property for Text instances.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text", 
                typeof(string), 
                typeof(ProgressIndicator), 
                new UIPropertyMetadata(string.Empty));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes static members of the <see cref="ProgressIndicator" /> class.
        /// </summary>
        static ProgressIndicator()
        {
            // register the default style key of the control
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ProgressIndicator), new FrameworkPropertyMetadata(typeof(ProgressIndicator)));
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when busyness of the control changes.
        /// </summary>
        public event BusyChangedEventHandler BusyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets indeterminate progress.
        /// </summary>
        public bool IndeterminateProgress
        {
            get
            {
                return (bool)this.GetValue(IndeterminateProgressProperty);
            }

            // With private setters, SetBusy, ClearBusy and SetProgress are the only CLR-level way
            // to change these values.
            private set
            {
                this.SetValue(IndeterminateProgressProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum for the progress bar.
        /// </summary>
        public double ProgressMinimum
        {
            get
            {
                return (double)this.GetValue(ProgressMinimumProperty);
            }

            private set
            {
                this.SetValue(ProgressMinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum for the progress bar.
        /// </summary>
        public double ProgressMaximum
        {
            get
            {
                return (double)this.GetValue(ProgressMaximumProperty);
            }

            private set
            {
                this.SetValue(ProgressMaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the progress bar.
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ProgressVisibilityProperty);
            }

            private set
            {
                this.SetValue(ProgressVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the progress bar value.
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return (double)this.GetValue(ProgressValueProperty);
            }

            private set
            {
                this.SetValue(ProgressValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }

            private set
            {
                this.SetValue(TextProperty, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start busyness of the control.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="maximum">
        /// The maximum.
        /// </param>
        /// <param name="isIndeterminate">
        /// The is indeterminate.
        /// </param>
        public void SetBusy(string text, double maximum, bool isIndeterminate)
        {
            // All display properties are set before BusyChanged is raised, so handlers see the new
            // text, zero progress, the new maximum and the indeterminate flag.
            this.Text = text;
            this.ProgressValue = 0.0;
            this.ProgressVisibility = Visibility.Visible;
            this.ProgressMaximum = maximum;
            this.IndeterminateProgress = isIndeterminate;

            this.OnBusyChanged(true);
        }

        /// <summary>
        /// End busyness of the control.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        public void ClearBusy(string text)
        {
            // Hides the bar but leaves ProgressValue and ProgressMaximum as they were. The next
            // SetBusy resets them.
            this.Text = text;
            this.ProgressVisibility = Visibility.Collapsed;

            this.OnBusyChanged(false);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// The on busy changed.
        /// </summary>
        /// <param name="busy">
        /// The busy.
        /// </param>
        protected void OnBusyChanged(bool busy)
        {
            if (this.BusyChanged != null)
            {
                this.BusyChanged(this, busy);
            }
        }

        /// <summary>
        /// Sets progress value.
        /// </summary>
        /// <param name="progress">
        /// The progress.
        /// </param>
        public void SetProgress(double progress)
        {
            // No range check here; the value is stored as given.
            this.ProgressValue = progress;
        }

        #endregion

        /// <summary>
        /// The busy changed event handler.
        /// </summary>
        public delegate void BusyChangedEventHandler(object sender, bool busy);
    }
}
