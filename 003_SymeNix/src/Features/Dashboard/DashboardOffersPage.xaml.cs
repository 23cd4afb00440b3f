/*
 * Code-behind for a Xamarin.Forms page whose bindings use a view model resolved from the Prism
 * container.
 */
using SymeNix.Controls;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    public partial class DashboardOffersPage : ContentPage
    {
        public DashboardOffersPage()
        {
            InitializeComponent();
            // The container builds the view model, supplying its constructor dependencies.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<DashboardOffersPageViewModel>();   
        }
    }
}
