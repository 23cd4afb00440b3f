/*
 * A popup page bound to a view model resolved from the Prism container.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Prism;
using Prism.Ioc;

namespace SymeNix.Features
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TypesOfIdPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public TypesOfIdPopupPage()
        {
            InitializeComponent();
            // Reads the static current Prism application, so build this page only after that
            // application exists.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<Home.TypesOfIdPopupPageViewModel>();
        }
    }
}
