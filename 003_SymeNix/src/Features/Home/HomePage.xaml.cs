/*
 * Builds the home screen from its compiled XAML and binds it to a HomePageViewModel resolved from
 * the running Prism application's container.
 */
using SymeNix.Features.Home;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Home
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		public HomePage()
		{
			InitializeComponent();
			BindingContext = PrismApplicationBase.Current.Container.Resolve<HomePageViewModel>();
		}
	}
}
