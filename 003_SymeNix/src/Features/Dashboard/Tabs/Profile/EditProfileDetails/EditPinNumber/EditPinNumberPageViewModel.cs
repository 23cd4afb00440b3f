/*
 * Drives the change-PIN screen: NewPin and ConfirmPin are bound with change notification, and
 * SaveCommand runs Save. Save awaits the base form check, sends the new PIN to the account
 * service, and then navigates back on the main thread. Unlike the password flow, no current PIN is
 * asked for and no result is inspected.
 */
using System.Collections.Generic;
using System.Linq;
using SymeNix.Commands;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using System;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPinNumber
{
    public class EditPinNumberPageViewModel : EditProfileViewModelBase
    {
        #region Fields

        private string _newPin;
        private string _confirmPin;

        #endregion

        #region EditPinNumberPageViewModel

        public EditPinNumberPageViewModel(DashboardShellViewModel dashboardShellViewModel, 
            INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IAccountService accountService)
        : base(dashboardShellViewModel, navigationService, userInteractionService, accountService)
        {
            this.Title = "Edit PIN Number";
        }

        #endregion

        #region Properties

        public string NewPin
        {
            get => _newPin;
            set => UpdateValue(ref _newPin, value);
        }

        public string ConfirmPin
        {
            get => _confirmPin;
            set => UpdateValue(ref _confirmPin, value);
        }

        /// <summary>
        /// A new command instance is created each time this property is read.
        /// </summary>
        public DelegateCommand SaveCommand => new AnalyticsDelegateCommand(Save);

        #endregion

        #region Methods

        public async void Save()
        {
            if (await FormIsValid())
            {
                await ExecuteBackgroundWithCatchAsync(async () =>
                    {
                        // _accountService comes from the base class; once this call completes
                        // without throwing, the page leaves.
                        await _accountService.ChangePinNumber(NewPin);
                        Device.BeginInvokeOnMainThread(async () => { await NavigateBack(); });
                    },
                    doBlockNavigation: true);
            }            
        }

        protected override void Validate(List<string> errors)
        {
            // The null/whitespace test must come first so that Length and Any never run on a null
            // PIN. For example, "12a4" fails the digit check, "123" fails on length, and "0420"
            // passes.
            if (string.IsNullOrWhiteSpace(NewPin) || NewPin.Length != 4 || NewPin.Any(x => !char.IsDigit(x)))
            {
                errors.Add("New PIN number must be 4 numbers.");
            }

            // This is checked separately, so a bad PIN typed the same twice gives one message,
            // while a bad PIN that also mismatches gives two.
            if (NewPin != ConfirmPin)
            {
                errors.Add("Confirmation PIN does not match.");
            }
        }


        #endregion
    }
}
