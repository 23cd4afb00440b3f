/*
 * Backs the saved-cards page, which lists the user's cards and routes the user to the add and edit
 * pages. The list is first seeded from the settings service with the default card first. Each time
 * the page appears, OnAppearingCommand replaces it with the cards fetched from the account
 * service. Add and edit push new pages onto the Shell navigation stack, and the edit command
 * receives the chosen card as its parameter and hands it to the edit page.
 */
using System.Collections.Generic;
using System.Linq;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    internal class DashboardPaymentDetailsDisplayCardsPageViewModel : ViewModelBase
    {
        #region Fields

        private DashboardShellViewModel _dashboard;
        private readonly IAccountService _accountService;
        private IEnumerable<CreditCardViewModel> _savedCards;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The settings service is used only here to seed the list and is not kept in a field.
        /// </summary>
        public DashboardPaymentDetailsDisplayCardsPageViewModel(DashboardShellViewModel dashboardShellViewModel, ISettingsService settingsService, IAccountService accountService, Prism.Navigation.INavigationService navigationService, IUserInteractionService userInteractionService)
          : base(navigationService, userInteractionService)
        {
            Title = "Payment Details";

            Dashboard = dashboardShellViewModel;
            _accountService = accountService;

            AddCardCommand = new AnalyticsDelegateCommand(AddCard);
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
            EditCardCommand = new AnalyticsDelegateCommand<CreditCardViewModel>(EditCard);
            // OrderByDescending on a bool puts true before false, so the default card is listed
            // first. The query is deferred, so it re-reads settingsService.SavedCards each time it
            // is enumerated.
            SavedCards = settingsService.SavedCards.OrderByDescending(x => x.IsDefault);
        }

        #endregion Constructors

        #region Properties

        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set
            {
                if (Equals(_dashboard, value))
                {
                    return;
                }

                _dashboard = value;
                OnPropertyChanged(nameof(Dashboard));
            }
        }

        public IEnumerable<CreditCardViewModel> SavedCards
        {
            get => _savedCards;
            set
            {
                // A new List or LINQ query is a different object, so assigning one raises a change
                // notification even when it holds the same cards.
                if (Equals(SavedCards, value))
                {
                    return;
                }

                _savedCards = value;
                OnPropertyChanged(nameof(SavedCards));
            }
        }

        #endregion

        #region AnalyticsDelegateCommand

        #region AddCardCommand
        public AnalyticsDelegateCommand AddCardCommand
        {
            get => _addCardCommand;
            set
            {
                if (Equals(_addCardCommand, value))
                {
                    return;
                }

                _addCardCommand = value;
                OnPropertyChanged(nameof(AddCardCommand));
            }
        }
        private AnalyticsDelegateCommand _addCardCommand;
        private async void AddCard()
        {
            await Shell.Current.Navigation.PushAsync(new DashboardPaymentDetailsAddCardPage(true));
        }

        #endregion

        #region EditCardCommand
        public AnalyticsDelegateCommand<CreditCardViewModel> EditCardCommand
        {
            get => _editCardCommand;
            set
            {
                if (Equals(_editCardCommand, value))
                {
                    return;
                }

                _editCardCommand = value;
                OnPropertyChanged(nameof(EditCardCommand));
            }
        }
        private AnalyticsDelegateCommand<CreditCardViewModel> _editCardCommand;
        private async void EditCard(CreditCardViewModel cardDetails)
        {
            // The card bound to the tapped item is passed directly to the edit page's constructor.
            await Shell.Current.Navigation.PushAsync(new DashboardPaymentDetailsEditCardPage(cardDetails));
        }

        #endregion

        #region OnAppearingCommand

        public AnalyticsDelegateCommand OnAppearingCommand
        {
            get => _onAppearingCommand;
            set
            {
                if (Equals(_onAppearingCommand, value))
                {
                    return;
                }

                _onAppearingCommand = value;
                OnPropertyChanged(nameof(OnAppearingCommand));
            }
        }
        private AnalyticsDelegateCommand _onAppearingCommand;
        private async void OnAppearing()
        {
            // The fetched cards replace the seeded list exactly as the service returns them,
            // without the default-first ordering applied in the constructor.
            SavedCards = await _accountService.GetSavedCards();
        }

        #endregion

        #endregion AnalyticsDelegateCommand
    }
}
