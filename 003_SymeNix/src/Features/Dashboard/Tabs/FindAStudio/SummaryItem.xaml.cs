/*
 * Shows one studio summary row: an icon, a title and a text, each exposed as a two-way bindable
 * string property. Whenever one of these values changes, its static callback copies the new value
 * straight into the named XAML element, so the view stays in step with its bindings.
 * InitializeComponent has to run before any callback fires.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.FindAStudio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryItem : ContentView
    {
        /// <summary>
        /// Defaults to an empty string. The change callback is not invoked for that default, so the
        /// icon element keeps its XAML value until the first real change.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(SummaryItem), string.Empty, BindingMode.TwoWay, propertyChanged: IconChanged);
        public string Icon
        {
            get => (string)GetValue(IconProperty);

            set
            {
                // An ordinal-equal value returns early, so neither SetValue nor the extra
                // notification runs. Bindings call SetValue directly and bypass this check.
                if (string.Equals(Icon, value, System.StringComparison.Ordinal))
                    return;

                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }
        /// <summary>
        /// Assigns the new string directly as the icon element's image source.
        /// </summary>
        private static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SummaryItem).SummaryIcon.Source = newValue as string;
        }
        
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SummaryItem), string.Empty, BindingMode.TwoWay, propertyChanged: TitleChanged);
        public string Title
        {
            get => (string)GetValue(TitleProperty);

            set
            {
                if (string.Equals(Title, value, System.StringComparison.Ordinal))
                    return;

                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }
        /// <summary>
        /// A null value becomes null text rather than throwing.
        /// </summary>
        private static void TitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SummaryItem).SummaryTitle.Text = newValue?.ToString();
        }
        
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SummaryItem), string.Empty, BindingMode.TwoWay, propertyChanged: TextChanged);
        public string Text
        {
            get => (string)GetValue(TextProperty);

            set
            {
                if (string.Equals(Text, value, System.StringComparison.Ordinal))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }
        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SummaryItem).SummaryText.Text = newValue?.ToString();
        }



        public SummaryItem()
        {
            // Creates the named SummaryIcon, SummaryTitle and SummaryText elements that the change
            // callbacks write to.
            InitializeComponent();
        }
    }
}
