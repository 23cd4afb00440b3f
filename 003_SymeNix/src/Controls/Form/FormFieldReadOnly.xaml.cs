using Prism.Commands;
using System;
using SymeNix.Common.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormFieldReadOnly : ContentView
    {
        /// <summary>
        /// Xamarin Title property
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FormFieldReadOnly), string.Empty, BindingMode.TwoWay, propertyChanged: TitleChanged);

        /// <summary>
        /// Gets or sets the Title property value.
        /// </summary>
        /// <value>Title property value.</value>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                // Bindings write through SetValue and bypass this guard, so only assignments made
                // in code are filtered here. An ordinal comparison means a change of case alone
                // still updates the label.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                    return;
                SetValue(TitleProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Title property changed event handler
        /// </summary>
        private static void TitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FormFieldReadOnly).TitleLabel.Text = newValue as string;
        }

        /// <summary>
        /// Xamarin Value property
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(FormFieldReadOnly), null, BindingMode.TwoWay, propertyChanged: ValueChanged);


        /// <summary>
        /// Gets or sets the Value property value.
        /// </summary>
        /// <value>Value property value.</value>
        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set
            {
                // Same ordinal check as Title; binding updates skip it.
                if (string.Equals(Value, value, StringComparison.Ordinal))
                    return;
                SetValue(ValueProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Value property changed event handler
        /// </summary>
        private static void ValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FormFieldReadOnly).ValueLabel.Text = newValue as string;
        }

        /// <summary>
        /// Xamarin ChangeCommand property
        /// </summary>
        public static readonly BindableProperty ChangeCommandProperty = BindableProperty.Create(nameof(ChangeCommand), typeof(DelegateCommand), typeof(FormFieldReadOnly), null, BindingMode.TwoWay, propertyChanged: ChangeCommandChanged);

        

        /// <summary>
        /// Gets or sets the ChangeCommand property value.
        /// </summary>
        /// <value>ChangeCommand property value.</value>
        public DelegateCommand ChangeCommand
        {
            get => (DelegateCommand)GetValue(ChangeCommandProperty);
            set
            {
                // DelegateCommand is compared by reference, so assigning the same command instance
                // again does nothing.
                if (Equals(ChangeCommand, value))
                    return;
                SetValue(ChangeCommandProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ChangeCommand property changed event handler
        /// </summary>
        private static void ChangeCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as FormFieldReadOnly).ChangeTapGestureRecognizer.Command = newValue as DelegateCommand;
        }
        /// <summary>
        /// Alternates the row background between light grey (true) and white (false) so
        /// neighbouring fields in a list stand apart.
        /// </summary>
        public static readonly BindableProperty IsAlternateProperty = BindableProperty.Create(nameof(IsAlternate), typeof(bool), typeof(FormFieldReadOnly), null, BindingMode.TwoWay, propertyChanged: IsAlternateChanged);

        

        /// <summary>
        /// Gets or sets the IsAlternate property value.
        /// </summary>
        /// <value>IsAlternate property value.</value>
        public bool IsAlternate
        {
            get => (bool)GetValue(IsAlternateProperty);
            set
            {
                if (IsAlternate == value)
                    return;
                SetValue(IsAlternateProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsAlternate property changed event handler
        /// </summary>
        private static void IsAlternateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback runs only when the value actually changes, so a field whose IsAlternate
            // is never set keeps the background from the XAML. White is applied only after a
            // change back to false.
            var isAlt = (bool)newValue;
            (bindable as FormFieldReadOnly).LayoutContainer.BackgroundColor = isAlt ? CustomColors.LightGrey : Color.White;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldReadOnly"/> class.
        /// </summary>
        public FormFieldReadOnly()
        {
            // This creates the named labels, the tap recognizer and LayoutContainer that every
            // property-changed callback writes to. No property may be set before this call.
            InitializeComponent();
        }
    }
}
