/*
 * Backs the profile-details menu, where each command pushes a named Shell route for one editable
 * detail (name, mobile number, email, password or PIN). SavedProfile reads the current profile
 * straight from the account service held by the base class.
 */
#region

using SymeNix.Commands;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

#endregion

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails
{
    public class EditProfileDetailsPageViewModel : EditProfileViewModelBase
    {
        /// <summary>
        /// Being expression-bodied, this and the other command properties build a new
        /// AnalyticsDelegateCommand on every read; the route strings are relative Shell routes that
        /// Shell must already know.
        /// </summary>
        public DelegateCommand ChangeNameCommand => new AnalyticsDelegateCommand(async () => await Shell.Current.GoToAsync("EditNamePage"));

        public DelegateCommand ChangeMobileNumberCommand => new AnalyticsDelegateCommand(async () =>
            await Shell.Current.GoToAsync("EditMobileNumberPage"));

        public DelegateCommand ChangeEmailCommand => new AnalyticsDelegateCommand(async () =>
            await Shell.Current.GoToAsync("EditEmailAddressPage"));

        public DelegateCommand ChangePasswordCommand => new AnalyticsDelegateCommand(async () =>
            await Shell.Current.GoToAsync("EditPasswordPage"));

        public DelegateCommand ChangePinNumberCommand => new AnalyticsDelegateCommand(async () =>
            await Shell.Current.GoToAsync("EditPinNumberPage"));

        /// <summary>
        /// Reads through to the account service on each access; this property raises no change
        /// notification of its own.
        /// </summary>
        public ProfileViewModel SavedProfile => _accountService.Profile;

        public EditProfileDetailsPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService) : base(dashboardShellViewModel, navigationService, userInteractionService, accountService)
        {
            // Runs after the base constructor has stored the dashboard and account service.
            Title = "Edit Profile Details";
        }
    }
}
