/*
 * Collects the final registration consent: it builds four terms entries for display, lets the user
 * open the full terms in a web popup, and creates the account once they agree. Account creation
 * goes through the shared registration service. This view model reads that service's
 * RegistrationDetails directly rather than copying it, so the earlier registration steps and this
 * page see the same object. After a successful call the view model navigates to one of two
 * completion pages, chosen by whether the server requires email verification.
 */
using SymeNix.Commands;
using SymeNix.Controls;
using SymeNix.Features.Register.Services;
using SymeNix.Services.UserInteraction;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System;
using Acr.UserDialogs;
using SymeNix.Features.AgeVerification.Services;
using Prism.Navigation;
using Xamarin.Essentials;
using SymeNix.Common.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using SymeNix.Extensions;
using SymeNix.Extensions.Types;

namespace SymeNix.Features.Register
{
    class RegisterTermsAndConditionsPageViewModel : ViewModelBase
    {
        readonly IRegistrationService _registrationService;

        /// <summary>
        /// Defaults to 8 and is exposed through PasswordMinimumLength, whose setter can change it.
        /// </summary>
        int _passwordMinimumLength = 8;

        IList<IconWithTextModel> _termsAndConditions = new List<IconWithTextModel>();

        public int PasswordMinimumLength
        {
            get => _passwordMinimumLength;
            set => SetProperty(ref _passwordMinimumLength, value);
        }

        /// <summary>
        /// There is no backing field, so each read goes to the service; after a successful
        /// CreateAccount it returns the fresh empty details object the service swaps in.
        /// </summary>
        public RegistrationDetailsViewModel RegistrationDetails
        {
            get => _registrationService.RegistrationDetails;
        }

        AnalyticsDelegateCommand _createAccountCommand;
        public AnalyticsDelegateCommand CreateAccountCommand
        {
            get => _createAccountCommand;
            set => SetProperty(ref _createAccountCommand, value);
        }

        AnalyticsDelegateCommand _showTermsAndConditionsCommand;
        public AnalyticsDelegateCommand ShowTermsAndConditionsCommand
        {
            get => _showTermsAndConditionsCommand;
            set => SetProperty(ref _showTermsAndConditionsCommand, value);
        }

        bool _hasAgreedToTermsAndConditions = false;
        public bool HasAgreedToTermsAndConditions
        {
            get => _hasAgreedToTermsAndConditions;
            set => SetProperty(ref _hasAgreedToTermsAndConditions, value);
        }

        public IList<IconWithTextModel> TermsAndConditions
        {
            get => _termsAndConditions;
            set => SetProperty(ref _termsAndConditions, value);
        }

        public RegisterTermsAndConditionsPageViewModel(INavigationService navigationService, IRegistrationService registrationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            _registrationService = registrationService;

            Title = "Step 3";

            // The can-execute predicate reads HasAgreedToTermsAndConditions each time it is
            // evaluated, so create-account is only executable while the agreement flag is true.
            CreateAccountCommand = new AnalyticsDelegateCommand(CreateAccount, () => HasAgreedToTermsAndConditions);
            ShowTermsAndConditionsCommand = new AnalyticsDelegateCommand(ShowTermsAndConditions);

            // Each entry pairs an embedded SVG resource with text spans, where bold spans mark the
            // key phrase, plus the same number 18. The order of these Add calls is the order of
            // the list.
            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.Registration.TermsAndConditions.over18_tc.svg", new List<Span>() {
                new Span() { Text = "By law, you must be " },
                new Span() { Text = "18 years ", FontAttributes = FontAttributes.Bold },
                new Span() { Text = "or over to use or access UV tanning facilities."}
            }
            , 18));

            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.Registration.TermsAndConditions.security_tc.svg", new List<Span>()
            {
                new Span(){ Text = "Your Zaltedex account and cabin access is "},
                new Span(){ Text = "personal ", FontAttributes = FontAttributes.Bold},
                new Span(){ Text = "and must "},
                new Span(){ Text = "not be shared ", FontAttributes = FontAttributes.Bold},
                new Span(){Text = "with anyone. Violations may lead to suspension."}
            }
            , 18));

            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.Registration.TermsAndConditions.money_tc.svg", new List<Span>()
            {
                new Span(){ Text = "Credits are "},
                new Span(){ Text = "non refundable ", FontAttributes = FontAttributes.Bold},
                new Span(){ Text = "and will stay on your account until you choose to spend them. "},
                new Span(){ Text = "They will not expire.", FontAttributes = FontAttributes.Bold}
            }
            , 18));

            TermsAndConditions.Add(new IconWithTextModel("resource://SymeNix.Assets.Svg.Icons.Registration.TermsAndConditions.camera_tc.svg", new List<Span>()
            {
                new Span(){ Text = "We use image data (CCTV and images taken in store) to "},
                new Span(){ Text = "verify your age ", FontAttributes = FontAttributes.Bold},
                new Span(){ Text = "and identity during signup and account interaction."}
            }
            , 18));
        }

        private async void ShowTermsAndConditions()
        {
            // The warning call returns true when it has warned about missing connectivity, and the
            // popup is then not opened.
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                return;
            }

            // The terms URL is passed through AddMobileViewQueryString before the overlay popup
            // page loads it.
            await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage("https://www.tanning-studio.example/articles/terms-and-conditions/".AddMobileViewQueryString()));
        }

        /// <summary>
        /// The method is async void, so nothing awaits it. The surrounding try/catch is the only
        /// handler for its exceptions, including those rethrown by awaiting Task.Run.
        /// </summary>
        private async void CreateAccount()
        {
            try
            {
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }

                // The using block disposes the progress dialog once the Task.Run work completes,
                // whether it succeeded or failed.
                using (var progressDialog = UserInteractionService.ShowProgressDialog("Creating account"))
                {
                    // The service call runs on a thread-pool thread, so the navigation below has
                    // to be posted back to the main thread.
                    await Task.Run(async () =>
                    {
                        var response = await _registrationService.CreateAccount(RegistrationDetails);

                        // IsSuccess is compared with true, so a null value counts as failure.
                        if (response.IsSuccess == true)
                        {
                            if (response.Result.IsEmailVerificationRequired == true)
                            {
                                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.AnalyticsNavigate($"RegisterCompleteRegistrationPage"));
                            }
                            else
                            {
                                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.AnalyticsNavigate($"RegisterRegistrationCompletedPage"));
                            }
                        }
                        else
                        {
                            // The dialog is hidden explicitly before the failure popup is awaited,
                            // because disposal only happens after this lambda ends.
                            progressDialog.Hide();
                            await UserInteractionService.ShowFailureMessagePopupAsync("There was an error creating your account.");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and shows an error popup instead of letting it escape the
                // async void method.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }
        }
    }
}
