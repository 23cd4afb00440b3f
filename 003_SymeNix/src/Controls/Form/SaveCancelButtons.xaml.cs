/*
 * A reusable save-and-cancel button pair whose two commands and save label are bindable
 * properties, so a page can bind its own commands and text into the control. Each property only
 * stores and reads its value through GetValue and SetValue.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveCancelButtons : ContentView
    {
        public static readonly BindableProperty SaveCommandProperty = BindableProperty.Create(nameof(SaveCommand), typeof(ICommand), typeof(SaveCancelButtons));

        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(SaveCancelButtons));

        /// <summary>
        /// The save label defaults to "Save" until a binding or setter replaces it. The two
        /// commands have no default, so they stay null until something binds them.
        /// </summary>
        public static readonly BindableProperty SaveButtonTextProperty = BindableProperty.Create(nameof(SaveButtonText), typeof(string), typeof(SaveCancelButtons), "Save");

        public SaveCancelButtons()
        {
            InitializeComponent();
        }

        public ICommand SaveCommand
        {
            get => (ICommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public string SaveButtonText
        {
            get => (string)GetValue(SaveButtonTextProperty);
            set => SetValue(SaveButtonTextProperty, value);
        }
    }
}
