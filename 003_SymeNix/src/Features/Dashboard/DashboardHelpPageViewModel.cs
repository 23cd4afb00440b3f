/*
 * View model for the dashboard's help page: it exposes a title, the dashboard shell, the app
 * version and two commands that start a phone call or an email to a helpline. Each command takes
 * its target (a number or an address) as the command parameter from the binding and passes it
 * straight to the Xamarin.Essentials dialer or email composer. When the platform lacks the
 * feature, or the call throws, the user sees an error popup asking them to type the contact in
 * manually. Only unexpected errors are also logged.
 */
using System;
using System.Collections.Generic;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Services.UserInteraction;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PhoneDialer = Xamarin.Essentials.PhoneDialer;

namespace SymeNix.Features.Dashboard
{
    using Prism.Navigation;

    internal class DashboardHelpPageViewModel : ViewModelBase
    {
        public DashboardHelpPageViewModel(DashboardShellViewModel dashboardShellViewModel,
            INavigationService navigationService,
            IUserInteractionService userInteractionService)
            : base(navigationService, userInteractionService)
        {
            Title = "Help";
            Dashboard = dashboardShellViewModel;
            // Both commands are created once here. The setters below raise PropertyChanged only
            // when a different instance is assigned.
            CallHelpline = new AnalyticsDelegateCommand<string>(MakeCall);
            EmailHelpline = new AnalyticsDelegateCommand<string>(SendEmail);
        }

        private DashboardShellViewModel _dashboard;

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
                RaisePropertyChanged(nameof(Dashboard));
            }
        }

        /// <summary>
        /// A null version becomes an empty string, so a bound label shows nothing instead of null.
        /// </summary>
        public string VersionInfo => VersionTracking.CurrentVersion ?? "";

        private AnalyticsDelegateCommand<string> _callHelpline;

        public AnalyticsDelegateCommand<string> CallHelpline
        {
            get => _callHelpline;
            set
            {
                if (Equals(CallHelpline, value))
                {
                    return;
                }

                _callHelpline = value;
                RaisePropertyChanged(nameof(CallHelpline));
            }
        }

        /// <summary>
        /// This is async void, so the caller cannot observe a thrown exception. Every failure is
        /// therefore handled inside, and the specific FeatureNotSupportedException catch must come
        /// before the general one.
        /// </summary>
        private async void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (FeatureNotSupportedException)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(
                    "Sorry, opening dialer isn't supported on this phone. Please type our number in manually.");
            }
            catch (Exception ex)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(
                    "Sorry, an error occurred opening the phone dialer. Please type our number in manually.");
                // Only unexpected failures are logged; an unsupported dialer produces just the
                // popup.
                Log.Warning("Need help screen", "Couldn't open phone dialer. Exception message: " + ex.Message);
            }
        }

        private AnalyticsDelegateCommand<string> _emailHelpline;
        public AnalyticsDelegateCommand<string> EmailHelpline
        {
            get => _emailHelpline;
            set
            {
                if (Equals(EmailHelpline, value))
                {
                    return;
                }

                _emailHelpline = value;
                RaisePropertyChanged(nameof(EmailHelpline));
            }
        }

        public async void SendEmail(string helplineEmail)
        {
            // The message has one recipient, the address supplied as the command parameter.
            var emailRecipient = new List<string> {helplineEmail};
            try
            {
                // The subject embeds the current version. If VersionTracking returns null, the
                // interpolation yields "(v)" with nothing after the v.
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = $"Requesting help from the Mobile App (v{VersionTracking.CurrentVersion})",
                    To = emailRecipient
                });
            }
            catch (FeatureNotSupportedException)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(
                    "Sorry, opening email isn't supported on this phone. Please type our email in manually.");
            }
            catch (Exception ex)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(
                    "Sorry, an error occurred opening email. Please type our email in manually.");
                // As with the dialer, only the general failure path writes a warning log entry.
                Log.Warning("Need help screen", "Couldn't open email screen. Exception message: " + ex.Message);
            }
        }
    }
}
