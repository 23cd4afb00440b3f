/*
 * Backs a PIN-change page: it resolves its view model from the app's Prism container and moves
 * focus on once the new PIN is full.
 */
using System;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPinNumber
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPinNumberPage : ContentPage
    {
        public EditPinNumberPage()
        {
            InitializeComponent();
            BindingContext = App.Current.Container.Resolve<EditPinNumberPageViewModel>();
        }

        public void NewPin_MaxLengthReached(object sender, EventArgs e)
        {
            // Moves the user straight to the confirmation entry, so they can keep typing without
            // tapping it.
            confirmPin.Focus();
        }
    }
}
