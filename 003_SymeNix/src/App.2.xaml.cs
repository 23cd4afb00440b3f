using Prism.Ioc;
using SymeNix.Views;
using Prism.Plugin.Popups;
using SymeNix.Services.MessageService;
using Rg.Plugins.Popup.Contracts;
using SymeNix.Views.AssignLads;
using SymeNix.ViewModels;
using SymeNix.Views.ZaltedexAssist;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using Prism;

using SymeNix.Services.Api;

namespace SymeNix
{
    public partial class App
    {
        public App() : this(null) { }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Startup restores navigation from Preferences: the last screen decides which entry view
        /// opens and is passed on as a query parameter, along with any stored authenticated
        /// session.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            string lastScreenWasCalled = null;

            if (Preferences.ContainsKey(PreferenceKeys.LATEST_SCREEN_CALLED))
            {
                lastScreenWasCalled = Preferences.Get(PreferenceKeys.LATEST_SCREEN_CALLED, string.Empty);
                // The key is removed as soon as it is read, so a saved screen is restored on one
                // launch only; if the app starts again without saving it anew, it opens the plain
                // login route.
                Preferences.Remove(PreferenceKeys.LATEST_SCREEN_CALLED);
            }

            // Only the value equal to AssignLadsViewModel.CALL_SIGN_PAGE sends startup to
            // CallSignsView; any other saved screen, or none, starts at LoginView and is handed on
            // through previousScreen.
            string loginScreenName = lastScreenWasCalled == AssignLadsViewModel.CALL_SIGN_PAGE ? nameof(CallSignsView) :
                nameof(LoginView);
            string GoToScreenName;

            // The session string goes into the URI without escaping, so a stored value holding
            // '&', '?' or '=' would split into extra query parameters when Prism parses the route.
            if (Preferences.ContainsKey(PreferenceKeys.LAST_AUTHENTICATED_SESSION))
            {
                var authenticatedDetails = Preferences.Get(PreferenceKeys.LAST_AUTHENTICATED_SESSION, string.Empty);
                // Null, empty and whitespace-only screen names are all treated as absent, so
                // previousScreen is left out of the route rather than sent with an empty value.
                if (!string.IsNullOrWhiteSpace(lastScreenWasCalled)){
                    GoToScreenName = $"{loginScreenName}?authenticatedSession={authenticatedDetails}&previousScreen={lastScreenWasCalled}";
                }else{
                    GoToScreenName = $"{loginScreenName}?authenticatedSession={authenticatedDetails}";
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(lastScreenWasCalled))
                {
                    GoToScreenName = $"{loginScreenName}?previousScreen={lastScreenWasCalled}";
                }
                else
                {
                    // With no session and no saved screen, the route is just the bare view name,
                    // e.g. "LoginView".
                    GoToScreenName = loginScreenName;
                }
            }
            // The method is async void, so an exception thrown during this navigation is not
            // returned to a caller; the route names used here must match the registrations in
            // RegisterTypes.
            await NavigationService.NavigateAsync(GoToScreenName);
        }


        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            #region Views

            #region Navigation

            // Navigation containers are registered under the NavigationNames constants, so any
            // route that chains through them must use those exact strings.
            containerRegistry.RegisterForNavigation<NavigationPage>(NavigationNames.NavigationPage);
            containerRegistry.RegisterForNavigation<ZaltedexNavigationPage>(NavigationNames.ZaltedexNavigationPage);
            containerRegistry.RegisterForNavigation<UtilityNavigationPage>(NavigationNames.UtilityNavigationPage);
            containerRegistry.RegisterForNavigation<TabbedProgramFlowNavigationPage>(NavigationNames.TabbedProgramFlowNavigationPage);
            containerRegistry.RegisterForNavigation<TabbedNavigationPage>(NavigationNames.TabbedNavigationPage);

            #endregion Navigation
            // Each view is registered under the name of the matching IAppView member; that name,
            // not the class name, is the route key. For example, Gred425RGview answers to
            // "Gred425ToteSetsView", and CheckKSView answers to "CheckKitchenSinkView".
            containerRegistry.RegisterForNavigation<LoginView>(nameof(IAppView.LoginView));

            containerRegistry.RegisterForNavigation<CallSignsView>(nameof(IAppView.CallSignsView));

            containerRegistry.RegisterForNavigation<ActionCommentsView>(nameof(IAppView.ActionCommentsView));
            containerRegistry.RegisterForNavigation<AssignLadsDayCrewView>(nameof(IAppView.AssignLadsDayCrewView));
            containerRegistry.RegisterForNavigation<AssignLadsNightCrewView>(nameof(IAppView.AssignLadsNightCrewView));
            containerRegistry.RegisterForNavigation<AssignLadsVolumesView>(nameof(IAppView.AssignLadsVolumesView));
            containerRegistry.RegisterForNavigation<GeneralCommentsView>(nameof(IAppView.GeneralCommentsView));
            containerRegistry.RegisterForNavigation<GredTotalWorkView>(nameof(IAppView.GredTotalWorkView));
            containerRegistry.RegisterForNavigation<Gred425RGview>(nameof(IAppView.Gred425ToteSetsView));
            containerRegistry.RegisterForNavigation<Gred475RGview>(nameof(IAppView.Gred475ToteSetsView));
            containerRegistry.RegisterForNavigation<Gred830RGview>(nameof(IAppView.Gred830ToteSetsView));
            containerRegistry.RegisterForNavigation<Gred2000RGview>(nameof(IAppView.Gred2000ToteSetsView));
            containerRegistry.RegisterForNavigation<GredSemanticIssuesView>(nameof(IAppView.GredSemanticIssuesView));
            containerRegistry.RegisterForNavigation<GpSummaryAndReviewView>(nameof(IAppView.GpSummaryAndReviewView));
            containerRegistry.RegisterForNavigation<ClockedInView>(nameof(IAppView.ClockedInView));
            containerRegistry.RegisterForNavigation<GpOustandingActionsView>(nameof(IAppView.GpOustandingActionsView));
            containerRegistry.RegisterForNavigation<GroupLeaderMainView>(nameof(IAppView.GroupLeaderMainView));
            containerRegistry.RegisterForNavigation<LadCommentsGroupLeadersView>(nameof(IAppView.LadCommentsGroupLeadersView));
            containerRegistry.RegisterForNavigation<MobileDataCollectionView>(nameof(IAppView.MobileDataCollectionView));
            containerRegistry.RegisterForNavigation<ImageBagDataCollectionView>(nameof(IAppView.ImageBagDataCollectionView));
            containerRegistry.RegisterForNavigation<ReceivingLeadProductionView>(nameof(IAppView.ReceivingLeadProductionView));
            containerRegistry.RegisterForNavigation<ShippingLeadProductionView>(nameof(IAppView.ShippingLeadProductionView));
            containerRegistry.RegisterForNavigation<SafetyAndPermitsView>(nameof(IAppView.SafetyAndPermitsView));
            containerRegistry.RegisterForNavigation<StaffDetailsView>(nameof(IAppView.StaffDetailsView));
            containerRegistry.RegisterForNavigation<WorkHoursView>(nameof(IAppView.WorkHoursView));
            containerRegistry.RegisterForNavigation<SafetyInspectionView>(nameof(IAppView.SafetyInspectionView));
            containerRegistry.RegisterForNavigation<SafetyInspectionViewWith5S>(nameof(IAppView.SafetyInspectionViewWith5S));
            containerRegistry.RegisterForNavigation<AssistMainView>(nameof(IAppView.AssistMainView));
            containerRegistry.RegisterForNavigation<UtilityPackingView>(nameof(IAppView.UtilityPackingView));
            containerRegistry.RegisterForNavigation<UtilityMachinesView>(nameof(IAppView.UtilityMachinesView));
            containerRegistry.RegisterForNavigation<UtilityMovementView>(nameof(IAppView.UtilityMovementView));
            containerRegistry.RegisterForNavigation<UtilityToteSetsView>(nameof(IAppView.UtilityToteSetsView));
            containerRegistry.RegisterForNavigation<CheckDcsView>(nameof(IAppView.CheckDcsView));
            containerRegistry.RegisterForNavigation<CheckInductView>(nameof(IAppView.CheckInductView));
            containerRegistry.RegisterForNavigation<CheckKSView>(nameof(IAppView.CheckKitchenSinkView));
            containerRegistry.RegisterForNavigation<CheckReceiveView>(nameof(IAppView.CheckReceiveView));
            containerRegistry.RegisterForNavigation<CheckStageView>(nameof(IAppView.CheckStageView));
            containerRegistry.RegisterForNavigation<HUDView>(nameof(IAppView.HUDView));
            containerRegistry.RegisterForNavigation<LadChatView>(nameof(IAppView.LadChatView));
            containerRegistry.RegisterForNavigation<PrinterIssueView>(nameof(IAppView.PrinterIssueView));
            containerRegistry.RegisterForNavigation<ProductionStatusMenuView>(nameof(IAppView.ProductionStatusMenuView));
            containerRegistry.RegisterForNavigation<ReceiveSupportView>(nameof(IAppView.ReceiveSupportView));
            containerRegistry.RegisterForNavigation<RgfUpdateView>(nameof(IAppView.RgfUpdateView));
            containerRegistry.RegisterForNavigation<SendTrendForm>(nameof(IAppView.SendTrendFormView));
            containerRegistry.RegisterForNavigation<ShippingTruckStatusView>(nameof(IAppView.ShippingTruckStatusView));
            containerRegistry.RegisterForNavigation<StageSupportView>(nameof(IAppView.StageSupportView));
            containerRegistry.RegisterForNavigation<UploadAllocationView>(nameof(IAppView.UploadAllocationView));
            containerRegistry.RegisterForNavigation<UtilityQualityView>(nameof(IAppView.UtilityQualityView));
            containerRegistry.RegisterForNavigation<UtilitySupportView>(nameof(IAppView.UtilitySupportView));
            containerRegistry.RegisterForNavigation<TabbedProgramFlowView>(nameof(IAppView.TabbedProgramFlowView));
            containerRegistry.RegisterForNavigation<TabbedMenuView>(nameof(IAppView.TabbedMenuView));
            #endregion Views

            #region View Models

            // These plain registrations let the container resolve the view types directly as well
            // as through navigation. CheckKSView appears twice in the list, so the later
            // registration replaces the earlier one for the same type.
            containerRegistry.Register<LoginView>();

            containerRegistry.Register<CallSignsView>();
            containerRegistry.Register<ActionCommentsView>();
            containerRegistry.Register<AssignLadsDayCrewView>();
            containerRegistry.Register<AssignLadsNightCrewView>();
            containerRegistry.Register<AssignLadsVolumesView>();
            containerRegistry.Register<GeneralCommentsView>();
            containerRegistry.Register<GredTotalWorkView>();
            containerRegistry.Register<Gred425RGview>();
            containerRegistry.Register<Gred475RGview>();
            containerRegistry.Register<Gred830RGview>();
            containerRegistry.Register<Gred2000RGview>();
            containerRegistry.Register<GredSemanticIssuesView>();
            containerRegistry.Register<GpSummaryAndReviewView>();
            containerRegistry.Register<GroupLeaderMainView>();
            containerRegistry.Register<GpOustandingActionsView>();
            containerRegistry.Register<LadCommentsGroupLeadersView>();
            containerRegistry.Register<ClockedInView>();
            containerRegistry.Register<MobileDataCollectionView>();
            containerRegistry.Register<ImageBagDataCollectionView>();
            containerRegistry.Register<ReceivingLeadProductionView>();
            containerRegistry.Register<ShippingLeadProductionView>();
            containerRegistry.Register<SafetyAndPermitsView>();
            containerRegistry.Register<StaffDetailsView>();
            containerRegistry.Register<WorkHoursView>();
            containerRegistry.Register<CheckInductView>();
            containerRegistry.Register<CheckStageView>();
            containerRegistry.Register<CheckDcsView>();
            containerRegistry.Register<UtilityToteSetsView>();
            containerRegistry.Register<CheckKSView>();
            containerRegistry.Register<UtilityMachinesView>();
            containerRegistry.Register<UtilityMovementView>();
            containerRegistry.Register<CheckReceiveView>();
            containerRegistry.Register<ReceiveSupportView>();
            containerRegistry.Register<UploadAllocationView>();
            containerRegistry.Register<CheckKSView>();
            containerRegistry.Register<UtilityQualityView>();
            containerRegistry.Register<ShippingTruckStatusView>();
            containerRegistry.Register<RgfUpdateView>();
            containerRegistry.Register<UtilitySupportView>();
            containerRegistry.Register<HUDView>();
            containerRegistry.Register<StageSupportView>();
            containerRegistry.Register<SafetyInspectionView>();
            containerRegistry.Register<LadChatView>();
            containerRegistry.Register<PrinterIssueView>();
            // The popup views are registered only here and never for navigation, so they are
            // resolved from the container rather than reached by route.
            containerRegistry.Register<PopupMessageView>();
            containerRegistry.Register<PopupConfirmationView>();
            containerRegistry.Register<PopupMessageWithPicsView>();
            containerRegistry.Register<PopupInputTextView>();
            containerRegistry.Register<UtilityPackingView>();
            containerRegistry.Register<SendTrendForm>();
            containerRegistry.Register<ProductionStatusMenuView>();
            containerRegistry.Register<AssistMainView>();
            containerRegistry.Register<SafetyInspectionViewWith5S>();
            containerRegistry.Register<TabbedProgramFlowView>();
            containerRegistry.Register<TabbedMenuView>();
            
            

            #endregion View Models

            #region Services
            // Every service is a singleton, so one instance and whatever state it keeps are shared
            // by all view models for the whole life of the app.
            containerRegistry.RegisterSingleton<ILogger, AppCenterLogger>();
            containerRegistry.RegisterSingleton<ICallsignService, CallsignService>();
            containerRegistry.RegisterSingleton<IDCDataService, DCDataService>();
            containerRegistry.RegisterSingleton<ILadHrsService, LadHrsService>();
            containerRegistry.RegisterSingleton<ILadVolumesService, LadVolumesService>();
            containerRegistry.RegisterSingleton<ILadCommentService, LadCommentService>();
            containerRegistry.RegisterSingleton<ILadPerformanceService, LadPerformanceService>();
            containerRegistry.RegisterSingleton<IMessageService, MessageService>();
            containerRegistry.RegisterSingleton<IStagingService, StagingService>();
            containerRegistry.RegisterSingleton<IPopupPageService, PopupPageService>();
            containerRegistry.RegisterSingleton<ITrendFormsService, TrendFormsService>();
            containerRegistry.RegisterSingleton<ILadService, LadService>();
            containerRegistry.RegisterSingleton<IInductionService, InductionService>();
            containerRegistry.RegisterSingleton<IShippingService, ShippingService>();
            containerRegistry.RegisterSingleton<IToteSetsService, ToteSetsService>();
            
            containerRegistry.RegisterSingleton<ITransloadService, TransloadService>();
            containerRegistry.RegisterSingleton<INonProductionService, NonProductionService>();
            containerRegistry.RegisterSingleton<IPrinterService,PrinterService>();
            containerRegistry.RegisterSingleton<IShippingStagerService,ShippingStagerService>();

            #endregion Services

            // Swaps in the popup-aware navigation service, so navigation can also open
            // Rg.Plugins.Popup pages.
            containerRegistry.RegisterPopupNavigationService();
        }
    }
}
