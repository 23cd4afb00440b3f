/*
 * Shows an image beside formatted text. Each bindable property's change callback copies the new
 * value straight into a child element made by InitializeComponent: the icon string goes to
 * termAndConditionIcon, and the text, colour and margin go to termAndConditionText. The property
 * setters drop values equal to the current one before storing. IconWithTextModel prepares an icon
 * string and a FormattedString whose spans all share one font size.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace SymeNix.Controls
{
    public partial class IconWithText : ContentView
    {
        #region Variables
        // Using a BindableProperty as the backing store for the Icon property.
        public static readonly BindableProperty IconProperty =
                    BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconWithText), string.Empty, BindingMode.TwoWay, null, IconChanged);

        // Using a BindableProperty as the backing store for the FormattedText property.
        public static readonly BindableProperty FormattedTextProperty =
                    BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(IconWithText), new FormattedString(), BindingMode.TwoWay, null, TextChanged);

        // Using a BindableProperty as the backing store for the TextColour property.
        public static readonly BindableProperty TextColourProperty =
                    BindableProperty.Create(nameof(TextColour), typeof(Color), typeof(IconWithText), Color.Black, BindingMode.TwoWay, null, TextColorChanged);

        // Using a BindableProperty as the backing store for the MarginText property.
        public static readonly BindableProperty MarginTextProperty =
                    BindableProperty.Create(nameof(MarginText), typeof(Thickness), typeof(IconWithText), new Thickness(), BindingMode.TwoWay, null, MarginChanged);
        #endregion

        #region Constructor
        public IconWithText()
        {
            // Must run before any change callback, because the callbacks dereference
            // termAndConditionIcon and termAndConditionText, which it creates.
            InitializeComponent();
        }
        #endregion

        #region Properties
        public string Icon
        {
            get => (string)this.GetValue(IconProperty);
            set
            {
                // The static string.Equals compares ordinally, so assigning the same text again
                // skips both SetValue and the extra change notification.
                if (string.Equals(Icon, value)) return;

                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// Runs after Icon's stored value changes, so values from bindings and from the setter both
        /// end up in the image's Source.
        /// </summary>
        static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as IconWithText;
            icon.termAndConditionIcon.Source = newValue as string;
        }

        public FormattedString FormattedText
        {
            // Until a value is set, this returns the one FormattedString created in the property's
            // declaration, which every control left at the default shares.
            get => (FormattedString)this.GetValue(FormattedTextProperty);
            set
            {
                // The static object.Equals treats the same instance, or two nulls, as equal, so
                // reassigning the current FormattedString does nothing.
                if (Equals(FormattedText, value)) return;

                SetValue(FormattedTextProperty, value);
                OnPropertyChanged(nameof(FormattedText));
            }
        }

        static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as IconWithText;
            icon.termAndConditionText.FormattedText = newValue as FormattedString;
        }

        public Color TextColour
        {
            get => (Color)this.GetValue(TextColourProperty);
            set
            {
                if (TextColour == value) return;

                SetValue(TextColourProperty, value);
                OnPropertyChanged(nameof(TextColour));
            }
        }

        static void TextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as IconWithText;
            icon.termAndConditionText.TextColor = (Color)newValue;
        }

        public Thickness MarginText
        {
            get => (Thickness)this.GetValue(MarginTextProperty);
            set
            {
                // Thickness equality compares all four sides, so assigning new Thickness(4) when
                // the margin is already new Thickness(4, 4, 4, 4) returns here.
                if (MarginText == value) return;

                SetValue(MarginTextProperty, value);
                OnPropertyChanged(nameof(MarginText));
            }
        }

        static void MarginChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as IconWithText;
            // Only the text's margin changes; the icon keeps its own layout.
            icon.termAndConditionText.Margin = (Thickness)newValue;
        }
        #endregion
    }

    /// <summary>
    /// Plain data holder, not bindable, whose Icon and Text are shaped for IconWithText's Icon and
    /// FormattedText properties.
    /// </summary>
    public class IconWithTextModel
    {
        public string Icon { get; set; }

        public FormattedString Text { get; set; } = new FormattedString();

        /// <summary>
        /// Changes the caller's spans: each span's FontSize is overwritten with fontSize before it
        /// is added in list order. So two spans passed without fontSize both end at 18, whatever
        /// size they had. An empty list leaves Text with no spans.
        /// </summary>
        public IconWithTextModel(string icon, System.Collections.Generic.List<Span> textSpans, int fontSize = 18)
        {
            Icon = icon;
            foreach (Span textSpan in textSpans)
            {
                textSpan.FontSize = fontSize;
                Text.Spans.Add(textSpan);
            }
        }
    }
}
