/*
 * Backs the refer-a-friend introduction page. The constructor fills TermsAndConditions with three
 * numbered steps, each built from an embedded SVG resource path, one text span and the same
 * numeric argument. Accept checks connectivity and, if that check does not report a problem,
 * pushes the mobile-number entry page onto the Shell navigation stack.
 */
using System;
using System.Collections.Generic;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Controls;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    internal class ReferAFriendTermsAndConditionsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty list so the constructor can Add to it straight away.
        /// </summary>
        private IList<IconWithTextModel> _termsAndConditions = new List<IconWithTextModel>();
        private DashboardShellViewModel _Dashboard;

        public IList<IconWithTextModel> TermsAndConditions
        {
            get => _termsAndConditions;
            set
            {
                // For lists this Equals is reference equality, so assigning a new list with
                // identical items still raises the change notification.
                if (Equals(TermsAndConditions, value)) return;

                _termsAndConditions = value;

                RaisePropertyChanged();
            }
        }

        public DashboardShellViewModel Dashboard
        {
            get => _Dashboard;
            set { SetProperty(ref _Dashboard, value); }
        }

        public ReferAFriendTermsAndConditionsPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Refer a Friend";

            Dashboard = dashboardShellViewModel;
            AcceptCommand = new AnalyticsDelegateCommand(Accept);
            // Entries appear in the order they are added. A plain List raises no collection-change
            // events, so items added after binding would not show unless the property is
            // reassigned.
            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.UserSettings.number-01.svg", new List<Span> { new Span { Text = "Refer a friend by adding their UK mobile number" } }, 18));
            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.UserSettings.number-02.svg", new List<Span> { new Span { Text = "Your friend signs up and buys one of our offers within 7 days" } }, 18));
            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.UserSettings.number-03.svg", new List<Span> { new Span { Text = "You earn 15 FREE minutes!" } }, 18));
        }

        private AnalyticsDelegateCommand _AcceptCommand;

        public AnalyticsDelegateCommand AcceptCommand
        {
            get => _AcceptCommand;
            set { SetProperty(ref _AcceptCommand, value); }
        }

        private async void Accept()
        {
            // When the check reports true, no navigation happens.
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                return;
            }
            // Pushed onto the Shell stack. The confirmation page's pop to root later removes it
            // along with the number page.
            await Shell.Current.Navigation.PushAsync(new ReferAFriendMobileNumberPage());
        }


    }
}
