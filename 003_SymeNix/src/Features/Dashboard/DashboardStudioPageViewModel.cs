/*
 * Drives a map screen that shows the studios held by IStudioService as pins and a summary card for
 * the studio the user taps. OnAppearing checks location permission, centres the map, rebuilds
 * every pin and hooks each pin's tap handler. A pin tap looks up the studio by the id stored in
 * the pin's StyleId, zooms to it and rebuilds SummaryItems. The tour, directions and details
 * commands all read SelectedStudio. FormsMap is used without a null check, so it has to be
 * assigned before the page appears.
 */
using SymeNix.Common.ViewModels;
using SymeNix.Extensions.Types;
using SymeNix.Features.Dashboard.Tabs;
using SymeNix.Features.Dashboard.Tabs.FindAStudio.StudioSummary;
using SymeNix.Features.Register;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static SymeNix.Features.Dashboard.Tabs.FindAStudio.StudioSummary.SummaryItemModel;

namespace SymeNix.Features.Dashboard
{
    internal class DashboardStudioPageViewModel : ViewModelBase
    {
        private DashboardShellViewModel _dashboard;

        /// <summary>
        /// The shell view model injected through the constructor. Like every property here, the
        /// setter raises a change notification only when the value actually changes.
        /// </summary>
        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set { if (Equals(_dashboard, value)) return; _dashboard = value; this.Raise(() => Dashboard); }
        }

        private readonly IStudioService _studioService;

        private SymeNix.Models.StudioSummary _selectedStudio;
        public SymeNix.Models.StudioSummary SelectedStudio
        {
            get => _selectedStudio;
            set { if (Equals(_selectedStudio, value)) return; _selectedStudio = value; this.Raise(() => SelectedStudio); }
        }

        private IList<SummaryItemModel> _summaryItems;
        /// <summary>
        /// Rows for the summary card. A new list is built on each rebuild, so Equals never matches
        /// and bindings are always notified.
        /// </summary>
        public IList<SummaryItemModel> SummaryItems
        {
            get => _summaryItems;
            set { if (Equals(SummaryItems, value)) return; _summaryItems = value; this.Raise(() => SummaryItems); }
        }

        private Xamarin.Forms.Maps.Map _formsMap;
        /// <summary>
        /// The map control that receives pins and region moves. Assign it before OnAppearing or a
        /// pin tap runs.
        /// </summary>
        public Xamarin.Forms.Maps.Map FormsMap
        {
            get => _formsMap;
            set { if (Equals(_formsMap, value)) return; _formsMap = value; this.Raise(() => FormsMap); }
        }

        private bool _locationPermissionsGranted;
        /// <summary>
        /// Reflects only the current When-In-Use location status, refreshed on each appearance.
        /// </summary>
        public bool LocationPermissionsGranted
        {
            get => _locationPermissionsGranted;
            set { if (_locationPermissionsGranted == value) return; _locationPermissionsGranted = value; this.Raise(() => LocationPermissionsGranted); }
        }

        private DelegateCommand _onAppearingCommand;
        private DelegateCommand _open3DTourCommand;
        private DelegateCommand _navigateToStudioCommand;
        private DelegateCommand _viewStudioDetailsCommand;

        /// <summary>
        /// Binds each public command to its private handler. Title is the fixed page heading.
        /// </summary>
        public DashboardStudioPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IStudioService studioService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Find A Studio";
            Dashboard = dashboardShellViewModel;

            _studioService = studioService;

            NavigateToStudioCommand = new DelegateCommand(NavigateToStudio);
            Open3DTourCommand = new DelegateCommand(Open3DTour);
            OnAppearingCommand = new DelegateCommand(OnAppearing);
            ViewStudioDetailsCommand = new DelegateCommand(ViewStudioDetails);
        }

        /// <summary>
        /// Runs when a pin built in OnAppearing is tapped. The studio id travels as text in StyleId
        /// and is parsed back to a long to find the matching studio.
        /// </summary>
        private void Studio_MarkerClicked(object sender, PinClickedEventArgs e)
        {
            var selectedStudio = _studioService.Studios.FirstOrDefault(x => x.Id.Value == long.Parse((sender as Pin)?.StyleId));

            SelectedStudio = selectedStudio;

            // A 0.01-degree span zooms in close around the tapped studio.
            var mapTo = new MapSpan(new Position(SelectedStudio.Lat.Value, SelectedStudio.Lng.Value), 0.01, 0.01);
            FormsMap.MoveToRegion(mapTo);

            SetStudioSummary();
        }

        /// <summary>
        /// Adds a row only for each field that has a value. When SelectedStudio is null, the
        /// previous SummaryItems are left as they were.
        /// </summary>
        private void SetStudioSummary()
        {
            if (SelectedStudio != null)
            {
                var summaryList = new List<SummaryItemModel>();

                // Plural form: 0 gives "0 sunbeds", 1 gives "1 sunbed", 3 gives "3 sunbeds".
                if (SelectedStudio.Capacity != null) summaryList.Add(new SummaryItemModel("resource://SymeNix.Assets.Svg.Icons.Studio.capacity.svg", "CAPACITY:", $"{SelectedStudio.Capacity.Value} {(SelectedStudio.Capacity.Value == 0 || SelectedStudio.Capacity.Value > 1 ? "sunbeds" : "sunbed")} available", 18));
                // Comma-separated times are shown one per line, so "Mon-Fri 9-5,Sat 10-4" becomes
                // two lines.
                if (!string.IsNullOrEmpty(SelectedStudio.OpeningTimes)) summaryList.Add(new SummaryItemModel("resource://SymeNix.Assets.Svg.Icons.Studio.openingtimes.svg", "OPENING HOURS:", SelectedStudio.OpeningTimes.Replace(",", System.Environment.NewLine), 18));
                if (!string.IsNullOrEmpty(SelectedStudio.StaffedHours)) summaryList.Add(new SummaryItemModel("resource://SymeNix.Assets.Svg.Icons.Studio.staffedhours.svg", "STAFFED HOURS:", SelectedStudio.StaffedHours.Replace(",", System.Environment.NewLine), 18));
                // Formatted as currency in the en-GB culture, so 0.5 shows as "From only
                // £0.50/min".
                if (SelectedStudio.LowestPricePerMin != null) summaryList.Add(new SummaryItemModel("resource://SymeNix.Assets.Svg.Icons.Studio.pricing.svg", "PRICING:", "From only " + SelectedStudio.LowestPricePerMin?.ToString("C", CultureInfo.GetCultureInfo("en-GB")) + "/min", 18));

                SummaryItems = summaryList;
            }
        }

        public DelegateCommand OnAppearingCommand
        {
            get => _onAppearingCommand;
            set { if (Equals(_onAppearingCommand, value)) return; _onAppearingCommand = value; this.Raise(() => OnAppearingCommand); }
        }

        /// <summary>
        /// Runs each time the page appears and rebuilds the map state from the current studio list.
        /// </summary>
        private async void OnAppearing()
        {
            // Only reads the permission status and never asks the user for it.
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            LocationPermissionsGranted = status == PermissionStatus.Granted;

            // A studio still selected from an earlier visit is shown close up. Otherwise the map
            // opens on a wide 7-degree view.
            MapSpan mapTo = SelectedStudio != null
                ? new MapSpan(new Position(SelectedStudio.Lat.Value, SelectedStudio.Lng.Value), 0.01, 0.01)
                : new MapSpan(new Position(53.2218316, -1.6752456), 7.00, 7.00);

            FormsMap.MoveToRegion(mapTo);

            // Clearing first stops pins from being added again on each appearance. The old pins
            // are dropped together with their handlers.
            FormsMap.Pins.Clear();
            // Studios missing either coordinate get no pin. A missing name is labelled "Unnamed".
            foreach (var pin in _studioService.Studios.Where(x => x.Lat != null && x.Lng != null).Select(x => new Pin
            {
                Position = new Position(x.Lat.Value, x.Lng.Value),
                Label = x.DisplayName ?? "Unnamed",
                StyleId = x.Id.ToString()
            }))
            {
                pin.MarkerClicked += Studio_MarkerClicked;
                FormsMap.Pins.Add(pin);
            }

            // Rebuilds the card for a selection kept from an earlier visit.
            SetStudioSummary();
        }

        public DelegateCommand Open3DTourCommand 
        {
            get => _open3DTourCommand;
            set { if (Equals(_open3DTourCommand, value)) return; _open3DTourCommand = value; this.Raise(() => Open3DTourCommand); }
        }

        private async void Open3DTour()
        {
            // Shows the selected studio's 3D tour URL in a web overlay popup on the Rg popup
            // stack.
            await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage(SelectedStudio.Url3DMap));
        }

        public DelegateCommand NavigateToStudioCommand 
        {
            get => _navigateToStudioCommand;
            set { if (Equals(_navigateToStudioCommand, value)) return; _navigateToStudioCommand = value; this.Raise(() => NavigateToStudioCommand); }
        }

        private async void NavigateToStudio()
        {
            // Only Android and iOS are handled. On any other platform the command does nothing.
            if (Device.RuntimePlatform == "Android")
            {
                await Xamarin.Essentials.Map.OpenAsync(SelectedStudio.Lat.Value, SelectedStudio.Lng.Value, new MapLaunchOptions { Name = SelectedStudio.DisplayName });
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                // On iOS, Google Maps is used if its URL scheme can be opened. Otherwise the
                // built-in map app opens through Xamarin.Essentials.
                if (await Xamarin.Essentials.Launcher.CanOpenAsync("comgooglemaps://"))
                {
                    // The query has the form "lat,lng(name)", so the pin is labelled with the
                    // studio's display name.
                    await Xamarin.Essentials.Launcher.OpenAsync($"comgooglemaps://?q={SelectedStudio.Lat.Value},{SelectedStudio.Lng.Value}({SelectedStudio.DisplayName})");
                }
                else
                {
                    await Xamarin.Essentials.Map.OpenAsync(SelectedStudio.Lat.Value, SelectedStudio.Lng.Value, new MapLaunchOptions { Name = SelectedStudio.DisplayName });
                }
            }
        }

        public DelegateCommand ViewStudioDetailsCommand
        {
            get => _viewStudioDetailsCommand;
            set { if (Equals(_viewStudioDetailsCommand, value)) return; _viewStudioDetailsCommand = value; this.Raise(() => ViewStudioDetailsCommand); }
        }

        private async void ViewStudioDetails()
        {
            // With no details URL, the user sees an error popup and nothing is loaded.
            if (string.IsNullOrEmpty(SelectedStudio.Url))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync("There is no additional info available for this studio.");
                return;
            }

            // The returned flag means there is no connection, so the page opens only when it is
            // false.
            var hasNoConnection = await UserInteractionService.WarnUserIfNoConnectivityAsync();

            if (!hasNoConnection)
            {
                // The URL goes through AddMobileViewQueryString before it is shown in the overlay.
                await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage(SelectedStudio.Url.AddMobileViewQueryString()));
            }
        }
    }
}
