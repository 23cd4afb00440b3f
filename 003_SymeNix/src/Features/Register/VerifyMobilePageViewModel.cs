/*
 * Runs the mobile-number verification step of registration. The user enters an SMS code, which
 * must not be blank. The code and the mobile number already held in the registration service's
 * shared RegistrationDetails are sent to VerifySmsCode. On success the returned profile fields are
 * copied back into RegistrationDetails, and the app navigates to the personal details page. On
 * failure the service's error message is shown. When the page appears, mobile settings are fetched
 * and the verify background image URL is read from the settings service.
 */
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Constants;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeNix.Features.Register
{
  public class VerifyMobilePageViewModel : ViewModelBase
  {
    private readonly IRegistrationService _registrationService;
    private readonly ISettingsService _settingsService;
    private readonly IMobileSettingsService _mobileSettingsService;

    /// <summary>
    /// The ordinal comparison raises a change for any textual difference, including case. It also
    /// raises one for a change between null and empty.
    /// </summary>
    private string verificationCode;
    public string VerificationCode
    {
      get
      {
        return verificationCode;
      }
      set
      {
        if (string.Equals(verificationCode, value, StringComparison.Ordinal))
        {
          return;
        }

        verificationCode = value;
        RaisePropertyChanged(nameof(VerificationCode));
      }
    }
    /// <summary>
    /// Builds all three commands here. The call command opens a fixed tel: URI through Launcher,
    /// which hands it to the device dialler.
    /// </summary>
    public VerifyMobilePageViewModel(INavigationService navigationService,
        IRegistrationService registrationService,
        IUserInteractionService userInteractionService,
        ISettingsService settingsService,
        IMobileSettingsService mobileSettingsService)
        : base(navigationService, userInteractionService)
    {
      _registrationService = registrationService;
      _settingsService = settingsService;
      _mobileSettingsService = mobileSettingsService;

      Title = "Verify Mobile Number";

      ConfirmVerificationCommand = new AnalyticsDelegateCommand(ConfirmVerification);

      CallCommand = new AnalyticsDelegateCommand(async () =>
      {
        await Launcher.OpenAsync(new Uri("tel://08000000000"));
      });

      OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
    }

    private AnalyticsDelegateCommand confirmVerificationCommand;
    public AnalyticsDelegateCommand ConfirmVerificationCommand
    {
      get
      {
        return confirmVerificationCommand;
      }
      set
      {
        if (Equals(confirmVerificationCommand, value))
        {
          return;
        }

        confirmVerificationCommand = value;
        RaisePropertyChanged(nameof(ConfirmVerificationCommand));
      }
    }

    private AnalyticsDelegateCommand callCommand;
    public AnalyticsDelegateCommand CallCommand
    {
      get
      {
        return callCommand;
      }
      set
      {
        if (Equals(callCommand, value))
        {
          return;
        }

        callCommand = value;
        RaisePropertyChanged(nameof(CallCommand));
      }
    }

    private string backgroundImageUrl;
    public string BackgroundImageUrl
    {
      get
      {
        return backgroundImageUrl;
      }
      // The setter is private, so the URL is only set by OnAppearing.
      private set
      {
        if (string.Equals(backgroundImageUrl, value, StringComparison.Ordinal))
        {
          return;
        }

        backgroundImageUrl = value;
        RaisePropertyChanged(nameof(BackgroundImageUrl));
      }
    }

    public AnalyticsDelegateCommand OnAppearingCommand { get; }
    /// <summary>
    /// The image URL is read only after the settings fetch has completed. Assigning it through the
    /// property raises the change notice for a bound image.
    /// </summary>
    public async void OnAppearing()
    {
      await _mobileSettingsService.GetMobileSettings();
      BackgroundImageUrl = _settingsService.MobileSettings.VerifyImageUrl;
    }

    /// <summary>
    /// The connectivity check and the form validation each return early, so no progress dialog
    /// appears when either fails.
    /// </summary>
    private async void ConfirmVerification()
    {
      try
      {
        if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
        {
          return;
        }

        if (await FormIsValid())
        {
          // The progress dialog is disposed when Task.Run completes, after the main-thread work
          // (navigation or error popup) has run; what that work throws reaches the catch below.
          using (UserInteractionService.ShowProgressDialog("Confirming verification code"))
          {
            // Task.Run keeps the network call off the UI thread. The navigation and popups are
            // marshalled back with InvokeOnMainThreadAsync.
            await Task.Run(
                  async () =>
                  {
                    var response = await _registrationService.VerifySmsCode(_registrationService.RegistrationDetails.MobileNumber, VerificationCode);
                    await Device.InvokeOnMainThreadAsync(
                            async () =>
                            {
                              // The comparison with true sends any IsSuccess other than true to
                              // the error branch.
                              if (response.IsSuccess == true)
                              {
                                var result = response.Result;

                                _registrationService.RegistrationDetails.EmailAddress = result.EmailAddress;
                                _registrationService.RegistrationDetails.FirstName = result.FirstName;
                                _registrationService.RegistrationDetails.LastName = result.LastName;
                                _registrationService.RegistrationDetails.DateOfBirth = result.DateOfBirth;
                                // The comparison with true stores false for any non-true value.
                                _registrationService.RegistrationDetails.IsDateOfBirthVerified = result.IsDateOfBirthVerified == true;
                                _registrationService.RegistrationDetails.IsFemale = result.IsFemale == true;
                                // When IsFemale is true or false, exactly one of IsFemale and
                                // IsMale ends up true.
                                _registrationService.RegistrationDetails.IsMale = result.IsFemale == false;
                                _registrationService.RegistrationDetails.PostalCode = result.PostalCode;

                                _registrationService.RegistrationDetails.MobileNumber = _registrationService.RegistrationDetails.MobileNumber;
                                // Keeps the code that was just accepted so that later registration
                                // steps can use it.
                                _registrationService.RegistrationDetails.VerificationCode = VerificationCode;

                                await NavigationService.AnalyticsNavigate(nameof(RegisterPersonalDetailsPage));
                              }
                              else
                              {
                                await UserInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
                              }
                            }
                        );
                  }
              );
          }
        }
      }
      catch (Exception ex)
      {
        // Catches exceptions from the connectivity check, the validation popup and the awaited
        // background work, including the main-thread callback, then shows and logs them.
        await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
      }
    }

    /// <summary>
    /// The only rule is a non-blank code. For example, "   " fails IsNullOrWhiteSpace, shows the
    /// popup and returns false. Any non-blank text, such as "12a", passes and is left to the server
    /// to judge.
    /// </summary>
    private async Task<bool> FormIsValid()
    {
      var errors = string.Empty;

      if (string.IsNullOrWhiteSpace(VerificationCode))
      {
        errors = "You must enter a verification code";
      }

      if (!string.IsNullOrWhiteSpace(errors))
      {
        await UserInteractionService.ShowErrorMessagePopupAsync(errors);
        return false;
      }

      return true;
    }
  }
}
