/*
 * Shows a compiled-XAML confirmation page whose binding context is a view model resolved from the
 * Prism container, flagged with whether the SMS goes later.
 */
using Prism;
using Prism.Services;
using Prism.Ioc;
using SymeNix.Features.Dashboard;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReferAFriendConfirmationPage : ContentPage
	{
		public ReferAFriendConfirmationPage (bool smsDeferred = false)
		{
			InitializeComponent ();
            var vm = Prism.PrismApplicationBase.Current.Container.Resolve<ReferAFriendConfirmationPageViewModel>();
			// Set before BindingContext is assigned, so bindings read this value when they first
			// attach.
			vm.SMSWillSendLater = smsDeferred;
			BindingContext = vm;
		}
	}
}
