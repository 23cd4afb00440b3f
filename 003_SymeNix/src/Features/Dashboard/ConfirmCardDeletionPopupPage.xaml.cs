/*
 * Shows a popup for confirming a card's deletion, resolving its view model from the Prism
 * container and then handing it the card passed to the constructor.
 */
using Prism;
using Prism.Ioc;

using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails; 

namespace SymeNix.Features.Dashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmCardDeletionPopupPage : PopupPage
	{
		public ConfirmCardDeletionPopupPage(CreditCardViewModel card)
		{
			InitializeComponent();

			// The resolved view model has no card yet, so the card is assigned right after
			// resolving.
			BindingContext = PrismApplicationBase.Current.Container.Resolve<ConfirmCardDeletionPopupPageViewModel>();

			(BindingContext as ConfirmCardDeletionPopupPageViewModel).Card = card;
		}
	}
}
