/*
 * A popup whose view model is resolved from the Prism container and then given the document-photo
 * page's view model and the permission-denied flag before it becomes the binding context.
 */
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyLaterPopupPage : PopupPage
    {
        public VerifyLaterPopupPage(VerifyAgeTakeDocumentPhotoPageViewModel parentViewModel, bool userDeniedPermissions)
        {
            InitializeComponent();

            var viewModel = Prism.PrismApplicationBase.Current.Container.Resolve<VerifyLaterPopupPageViewModel>();
            // Both values are set before BindingContext, so the bindings see them when they are
            // first evaluated.
            viewModel.ParentViewModel = parentViewModel;
            viewModel.UserDeniedPermissions = userDeniedPermissions;
            BindingContext = viewModel;
        }
    }
}
