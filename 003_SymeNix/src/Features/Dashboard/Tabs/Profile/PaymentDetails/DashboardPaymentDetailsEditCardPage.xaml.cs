/*
 * Shows a card-editing page whose view model comes from the Prism container and receives the card
 * passed to the constructor.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPaymentDetailsEditCardPage : ContentPage
    {
        public DashboardPaymentDetailsEditCardPage(CreditCardViewModel card)
        {
            InitializeComponent();

            // Card is set only after the view model becomes the BindingContext, so bindings see
            // the card assignment.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardPaymentDetailsEditCardPageViewModel>();
            (BindingContext as DashboardPaymentDetailsEditCardPageViewModel).Card = card;
        }
    }
}
