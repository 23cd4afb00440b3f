/*
 * Drives a page that finds studios either from the device's current position or from a typed
 * postcode, and opens a details page for a chosen studio. Both searches run the studio service
 * call on a background task, then hand the result back to the main thread, where SearchResults and
 * SearchResultsText are set for binding. A progress dialog stays up for each search and is
 * disposed when the search block ends; failure paths hide it first so their popups are not
 * covered. The commands built in the constructor are the view's entry points, and each bound
 * property raises change notification only when its value changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SymeNix.Common.ViewModels;
using SymeNix.Commands;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;

namespace SymeNix.Features.Dashboard
{
    /// <summary>
    /// Relies on ViewModelBase for OnPropertyChanged and for the UserInteractionService behind
    /// every popup and dialog here.
    /// </summary>
    internal class DashboardFindAStudioPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Sets the title and wires each command to its private handler; in the shown code the
        /// command properties are assigned only here.
        /// </summary>
        public DashboardFindAStudioPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IStudioService studioService, IUserInteractionService userInteractionService)
            : base(navigationService, userInteractionService)
        {
            Title = "Find A Studio";
            Dashboard = dashboardShellViewModel;
            _studioService = studioService;
            AutodetectLocationCommand = new AnalyticsDelegateCommand(AutodetectLocation);
            SearchByPostcodeCommand = new AnalyticsDelegateCommand(SearchByPostcode);
            ViewStudioDetailsCommand = new AnalyticsDelegateCommand<StudioSummary>(ViewStudioDetails);
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
        }

        private DashboardShellViewModel dashboard;

        /// <summary>
        /// Exposes the shell view model so the page can bind to dashboard state.
        /// </summary>
        public DashboardShellViewModel Dashboard
        {
            get => dashboard;
            set
            {
                if (Equals(dashboard, value))
                    return;
                dashboard = value;
                OnPropertyChanged();
            }
        }

        private string searchResultsText;

        /// <summary>
        /// Heading shown with the results; it is set only after a search returns a non-null list,
        /// and is either a results heading or a hint that nothing matched.
        /// </summary>
        public string SearchResultsText
        {
            get => searchResultsText;
            set
            {
                // Ordinal comparison means a change in letter case alone still counts as a new
                // value and raises notification.
                if (string.Equals(searchResultsText, value, StringComparison.Ordinal))
                    return;
                searchResultsText = value;
                OnPropertyChanged();
            }
        }

        private IEnumerable<StudioSummary> searchResults;

        /// <summary>
        /// Holds the latest search's studios; it stays null until a search returns a list.
        /// </summary>
        public IEnumerable<StudioSummary> SearchResults
        {
            get => searchResults;
            set
            {
                // Comparing through the getter reads the same field, so assigning the same
                // sequence instance raises no notification, while a new instance with identical
                // contents does.
                if (Equals(SearchResults, value))
                    return;
                searchResults = value;
                OnPropertyChanged();
            }
        }

        private string postcode;
        
        /// <summary>
        /// Postcode text that SearchByPostcode reads when its background task runs.
        /// </summary>
        public string Postcode
        {
            get => postcode;
            set
            {
                if (string.Equals(postcode, value, StringComparison.Ordinal))
                    return;
                postcode = value;
                OnPropertyChanged();
            }
        }

        private readonly IStudioService _studioService;

        private AnalyticsDelegateCommand autodetectLocationCommand;

        public AnalyticsDelegateCommand AutodetectLocationCommand
        {
            get => autodetectLocationCommand;
            set
            {
                if (Equals(autodetectLocationCommand, value))
                    return;
                autodetectLocationCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Async void handler started by its command, so nothing awaits it and its failures surface
        /// only through the catch blocks below.
        /// </summary>
        private async void AutodetectLocation()
        {
            // Any status other than Granted, such as Denied or Restricted, ends the search after a
            // platform-specific message; on platforms other than iOS and Android it ends with no
            // message.
            var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await UserInteractionService.ShowErrorMessagePopupAsync("You have previously denied the location permission for this app. You must enable this permission in order for this feature to work. This must be done via the Settings app on your iOS device.");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    await UserInteractionService.ShowErrorMessagePopupAsync("You have denied the location permission for this app. You must enable this permission in order for this feature to work.");
                }
                return;
            }
            try
            {
                // Requests the most accurate fix the Essentials geolocation API offers.
                var request = new GeolocationRequest(GeolocationAccuracy.Best);

                // The using block disposes the dialog when the block finishes or throws, so it
                // does not outlive this method.
                using (var progressDialog = UserInteractionService.ShowProgressDialog("Finding your nearest studio..."))
                {
                    // A null result is handled like location being switched off.
                    var location = await Geolocation.GetLocationAsync(request);

                    if (location != null)
                    {
                        // The service call runs on a thread-pool task; results are pushed back
                        // with BeginInvokeOnMainThread so the bound properties change on the UI
                        // thread.
                        await Task.Run(async () =>
                            {
                                var closestStudios =
                                    await _studioService.GetClosestStudiosByLatLng(location.Latitude,
                                        location.Longitude);
                                if (closestStudios != null)
                                {
                                    // BeginInvokeOnMainThread queues the update without waiting,
                                    // so the using block can dispose the progress dialog before
                                    // the results are assigned.
                                    MainThread.BeginInvokeOnMainThread(() =>
                                    {
                                        SearchResults = closestStudios;
                                        
                                        // An empty but non-null list, for example zero studios
                                        // near the coordinates, shows the no-results hint rather
                                        // than the failure popup.
                                        if (SearchResults.Any())
                                        {
                                            SearchResultsText = "Search Results";
                                        }
                                        else
                                        {
                                            SearchResultsText = "No results found, please ensure the postcode/city is valid";
                                        }
                                    });
                                }
                                else
                                {
                                    // Hidden explicitly because the popup is awaited while still
                                    // inside the using block, before disposal would close the
                                    // dialog.
                                    progressDialog.Hide();
                                    await UserInteractionService.ShowFailureMessagePopupAsync(
                                        "There was an error retrieving your nearest studios.");
                                }
                            }
                        );
                    }
                    else
                    {
                        // Without a location there are no nearest studios to show.
                        progressDialog.Hide();
                        // Same message as the FeatureNotEnabledException path, so both ways of
                        // lacking a location read alike.
                        await UserInteractionService.ShowErrorMessagePopupAsync(
                            "Location is disabled on your device. You must enable location for this feature to work.");
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
                await UserInteractionService.ShowFailureMessagePopupAsync(
                    "There was an error retrieving your nearest studios.");
            }
            catch (FeatureNotEnabledException)
            {
                // Raised when device location is off; the user sees the same text as for a null
                // location.
                await UserInteractionService.ShowErrorMessagePopupAsync(
                    "Location is disabled on your device. You must enable location for this feature to work.");
            }
            catch (PermissionException)
            {
                // A permission failure raised while getting the fix reuses the platform messages
                // from the permission check above.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await UserInteractionService.ShowErrorMessagePopupAsync(
                        "You have previously denied the location permission for this app. You must enable this permission in order for this feature to work. This must be done via the Settings app on your iOS device.");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    await UserInteractionService.ShowErrorMessagePopupAsync(
                        "You have denied the location permission for this app. You must enable this permission in order for this feature to work.");
                }
            }
            catch (Exception)
            {
                // Any other failure, including an exception from the service call rethrown by the
                // awaited task, ends in the generic failure popup.
                await UserInteractionService.ShowFailureMessagePopupAsync(
                    "There was an error retrieving your nearest studios.");
            }
        }

        private AnalyticsDelegateCommand searchByPostcodeCommand;

        public AnalyticsDelegateCommand SearchByPostcodeCommand
        {
            get => searchByPostcodeCommand;
            set
            {
                if (Equals(searchByPostcodeCommand, value))
                    return;
                searchByPostcodeCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Blank or whitespace-only input stops here, before any connectivity check or service
        /// call.
        /// </summary>
        private async void SearchByPostcode()
        {
            if (string.IsNullOrWhiteSpace(Postcode))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync("Please enter a valid postcode.");
                return;
            }
            try
            {
                // A true result ends the search before the progress dialog is shown.
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }

                using (var progressDialog = UserInteractionService.ShowProgressDialog("Finding your nearest studios..."))
                {
                    await Task.Run(async () =>
                        {
                            // Postcode is read at this point on the background thread, so it
                            // reflects the text when the task runs.
                            var response =
                                await _studioService.GetClosestStudiosByPostcode(Postcode);
                            // The explicit comparison with true treats any other value as failure.
                            if (response.IsSuccess == true)
                            {
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    SearchResults = response.Result;
                                    
                                    if (SearchResults.Any())
                                    {
                                        SearchResultsText = "Search Results";
                                    }
                                    else
                                    {
                                        // The empty-list hint here mentions only the postcode,
                                        // while the location search's hint also mentions a city.
                                        SearchResultsText = "No results found, please ensure the postcode is valid";
                                    }
                                });
                            }
                            else
                            {
                                progressDialog.Hide();
                                await UserInteractionService.ShowFailureMessagePopupAsync(
                                    "There was an error retrieving your nearest studios.");
                            }
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the background task are rethrown by its await and reported and
                // logged here in one call.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }
        }
        
        private DelegateCommand<StudioSummary> viewStudioDetailsCommand;

        /// <summary>
        /// Takes the tapped StudioSummary as its parameter; the constructor assigns an
        /// AnalyticsDelegateCommand&lt;StudioSummary&gt; to it.
        /// </summary>
        public DelegateCommand<StudioSummary> ViewStudioDetailsCommand
        {
            get => viewStudioDetailsCommand;
            set
            {
                if (Equals(ViewStudioDetailsCommand, value))
                    return;
                viewStudioDetailsCommand = value;
                OnPropertyChanged();
            }
        }

        private async void ViewStudioDetails(StudioSummary selectedStudio)
        {
            // Pushes onto the current Shell's navigation stack directly, building the page from
            // the selected summary, rather than going through the injected navigation service.
            await Shell.Current.Navigation.PushAsync(new DashboardStudioPage(selectedStudio));
        }
        
        private AnalyticsDelegateCommand onAppearingCommand;

        public AnalyticsDelegateCommand OnAppearingCommand
        {
            get => onAppearingCommand;
            set
            {
                if (Equals(onAppearingCommand, value))
                    return;
                onAppearingCommand = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Awaits GetStudios each time the appearing command runs; its result is not assigned to
        /// any property here.
        /// </summary>
        private async void OnAppearing()
        {
            await _studioService.GetStudios();
        }
    }
}
