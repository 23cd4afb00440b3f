/*
 * A reusable header view whose text, frame background colour and font size are bindable properties
 * stored on the view. Each property setter writes through SetValue only when the value actually
 * differs. Only Text has a change callback: it copies each new value into the XAML-defined Label.
 * FrameBackgroundColour and FontSize are only stored here.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SymeNix.Controls
{
    public partial class CurvedHeader : ContentView
    {
        /// <summary>
        /// Two-way binding with an empty-string default. OnChanged fires on every value change,
        /// including changes made by bindings that never call the Text setter.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CurvedHeader), string.Empty, BindingMode.TwoWay, propertyChanged: OnChanged);

        public static readonly BindableProperty FrameBackgroundColorProperty =
        BindableProperty.Create("FrameBackgroundColour", typeof(Color), typeof(CurvedHeader), Color.Default, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(CurvedHeader), 16.0, BindingMode.TwoWay);

        public CurvedHeader()
        {
            InitializeComponent();
        }

        public string Text
        {
            get {
                return (string)GetValue(TextProperty);
            }
            set {
                // Compares ordinally, so a value equal to the current text causes no write and no
                // notification.
                if (String.Equals(Text, value, StringComparison.Ordinal)) return;
                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Because of the "as" cast, any non-string value reaches the Label as null.
        /// </summary>
        static void OnChanged(BindableObject bindable, Object oldValue, Object newValue)
        {
            (bindable as CurvedHeader).Label.Text = newValue as string;
        }

        public Color FrameBackgroundColour
        {
            get {
                return (Color)GetValue(FrameBackgroundColorProperty);
            }
            set {
                if (FrameBackgroundColour == value) return;
                SetValue(FrameBackgroundColorProperty, value);
                OnPropertyChanged();
            }
        }


        public double FontSize
        {
            get {
                return (double)GetValue(FontSizeProperty);
            }
            set {
                // Exact double equality, so setting the default 16.0 again returns early without a
                // write.
                if (FontSize == value) return;
                SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
