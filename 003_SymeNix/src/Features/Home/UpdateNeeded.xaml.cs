using SymeNix.Features.Home;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Ioc;
using System.Runtime.CompilerServices;

namespace SymeNix.Features.Home
{
    /// <summary>
    /// UpdateNeeded Page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateNeededPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateNeededPage"/> class.
        /// </summary>
        public UpdateNeededPage()
        {
            InitializeComponent();
            // The XAML bindings, including the Appearing behavior's command, resolve against this
            // view model taken from the Prism container.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<UpdateNeededPageViewModel>();
        }
    }
}
