/*
 * Builds one menu entry from an icon, a caption and a command. Each bindable property's change
 * callback forwards its new value to the matching XAML child (MenuIcon, MenuText or
 * GestureRecognizer), and the setters skip values equal to the current one.
 */
using System.Windows.Input;
using FFImageLoading.Transformations;
using Prism.Commands;
using Xamarin.Forms;

namespace SymeNix.Controls
{
    public partial class MenuItem : ContentView
    {
        #region Variables
        public static readonly BindableProperty IconProperty =
                   BindableProperty.Create(nameof(Icon), typeof(string), typeof(MenuItem), string.Empty, BindingMode.TwoWay, null, IconChanged);

        public static readonly BindableProperty TextProperty =
                    BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), string.Empty, BindingMode.TwoWay, null, TextChanged);

        public static readonly BindableProperty CommandProperty =
                    BindableProperty.Create(nameof(Command), typeof(DelegateCommand), typeof(MenuItem), null, BindingMode.TwoWay, null, CommandChanged);
        #endregion

        #region Constructor
        public MenuItem()
        {
            // Creates MenuIcon, MenuText and GestureRecognizer, which the static change callbacks
            // write to.
            InitializeComponent();
        }
        #endregion

        #region Properties
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set
            {
                if (string.Equals(Icon, value)) return;

                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }

        static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as MenuItem;
            // The callback fires only on a change, so the empty-string default is never pushed
            // into the image.
            icon.MenuIcon.Source = newValue as string;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                if (string.Equals(Text, value)) return;

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as MenuItem;
            // The label shows exactly the stored caption, including an empty string.
            icon.MenuText.Text = newValue as string;
        }

        /// <summary>
        /// Declared as Prism's DelegateCommand, though the callback below hands it on only as a
        /// plain ICommand.
        /// </summary>
        public DelegateCommand Command
        {
            get => (DelegateCommand)GetValue(CommandProperty);
            set
            {
                // The same command instance, or two nulls, count as equal, so reassigning them is
                // ignored.
                if (Equals(Command, value)) return;

                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(Command));
            }
        }

        static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = bindable as MenuItem;
            // A null command clears the recognizer's command, so a tap then runs nothing.
            icon.GestureRecognizer.Command = newValue as ICommand;
        }
        #endregion
    }
}
