/*
 * Hosts a payment checkout inside a popup and hands the URL and the page's Browser view to an
 * IPaymentOverlayPopupPage, which does the loading. Each time that object raises PropertyChanged,
 * the page copies the object's CheckoutCompleted value into its own CheckoutCompleted. Once the
 * copied value is non-null, the page's own PropertyChanged handler unsubscribes from the object
 * and pops the popup. A button gives a manual close that also removes the object's navigation hook
 * before popping.
 */
using SymeNix.Controls.Payment;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Pop = Rg.Plugins.Popup.Services;
namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentOverlayPopupPage : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        #region Fields
        IPaymentOverlayPopupPage popupPage;
        string url;
        bool? checkoutCompleted;
        #endregion

        #region Constructors
        public PaymentOverlayPopupPage(IPaymentOverlayPopupPage popupPage, string url)
        {
            this.PopupPage = popupPage;

            // The XAML view is built only on iOS or when the delegate reports that Chrome Custom
            // Tabs are not supported.
            if (Device.RuntimePlatform == "iOS" || !PopupPage.SupportsChromeCustomTabs())
            {
                InitializeComponent();
            }
                
            Url = url;

            this.PopupPage.LoadUrl(Url, this.Browser);
            // These subscriptions are made after PopupPage and Url are set, so the notifications
            // raised by those setters never reach the close handler.
            this.PopupPage.PropertyChanged += PopupPage_PropertyChanged;
            PropertyChanged += PaymentOverlayPopupPage_PropertyChanged;     
        }

        private void PopupPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // Copies the value on every property change of the delegate, but the setter ignores
            // equal values, so only a real change is raised again.
            this.CheckoutCompleted = this.PopupPage.CheckoutCompleted;         
        }
        #endregion

        #region Properties

        private IPaymentOverlayPopupPage PopupPage
        {
            get { return popupPage; }
            set
            {
                if (Equals(popupPage, value)) {
                    return;
                }
                popupPage = value;
                NotifyPropertyChanged();
            }
        }

        private string Url
        {
            get { return url; }
            set
            {
                if (string.Equals(url, value, StringComparison.Ordinal)) {
                    return;
                }
                url = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region Events



        private void PaymentOverlayPopupPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null means checkout is still pending, and either true or false closes the popup. For
            // example, when the delegate reports false, the copy raises CheckoutCompleted here and
            // the popup is popped.
            if (CheckoutCompleted.HasValue)
            {
                this.PopupPage.PropertyChanged -= PopupPage_PropertyChanged;
                Pop.PopupNavigation.Instance.PopAsync(true);
            }
        }

        #endregion

        #region Notify System

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Public Properties

        public bool? CheckoutCompleted
        {
            get
            {
                return checkoutCompleted;
            }

            set
            {
                if (bool.Equals(this.CheckoutCompleted, value)) {
                    return;
                }
                checkoutCompleted = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region Methods
        private async void Button_Clicked(object sender, EventArgs e)
        {
            this.PopupPage.RemoveNavigationHook();
            // Unsubscribing before the pop stops later delegate changes from reaching the close
            // handler and popping a second time.
            this.PopupPage.PropertyChanged -= PopupPage_PropertyChanged;
            await Pop.PopupNavigation.Instance.PopAsync(true);
        }
        #endregion
    }
}
