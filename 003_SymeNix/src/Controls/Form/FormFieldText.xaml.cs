/*
 * Code-behind for a labelled text entry. It exposes four bindable properties for the title, text,
 * keyboard and password flag, and InitializeComponent loads the XAML layout that uses them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Controls.Form
{
    /// <summary>
    /// A titled text field whose Value follows what is typed, both ways.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormFieldText : ContentView
    {
        /// <summary>
        /// Title starts as an empty string, while Value starts as null.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FormFieldText), string.Empty);

        /// <summary>
        /// Bound two-way by default, so a page that binds Value to a view model property gets typed
        /// text back without declaring Mode=TwoWay.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(FormFieldText), null, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FormFieldText), Keyboard.Default);

        /// <summary>
        /// Defaults to false, so the text shows unless a page sets it.
        /// </summary>
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(FormFieldText), false);

        public FormFieldText()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// The converter lets XAML set the keyboard by name, such as Numeric or Email.
        /// </summary>
        [TypeConverter(typeof(KeyboardTypeConverter))]
        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }
    }
}
