using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    /// <summary>
    /// The member, the balance, the offline flag and the top-up, voucher and conditions actions,
    /// shown over every dashboard page and bound to the one DashboardShellViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardHeader : ContentView
    {
        public DashboardHeader()
        {
            InitializeComponent();
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardShellViewModel>();
        }
    }
}
