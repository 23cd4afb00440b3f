/*
 * Tests the studio finder, which each test reaches as a guest through AtStudios. Results keeps
 * only the known studio names from the on-screen texts, so the assertions check which studios are
 * listed and in what order. Location and permission outcomes are set through environment variables
 * before each "Auto-detect my location" tap.
 */
using System;
using System.Linq;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Home;
using SymeNix.Features.Register;
using Xamarin.Essentials;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Jobs: find a studio, and see its details.</summary>
    [Collection("app")]
    public class StudioTests
    {
        /// <summary>
        /// The four studios the tests expect; every other on-screen text is ignored by Results.
        /// </summary>
        private static readonly string[] Studios = { "Leeds City", "Manchester Piccadilly", "York Minster", "Sheffield Fargate" };

        private static RunningApp AtStudios()
        {
            var app = new RunningApp().Launch();
            app.Screen<HomePage>();
            app.Tap("Continue as a Guest");
            app.Screen<DashboardHomePage>();
            Assert.True(app.TapTab("Studios"));
            app.Screen<DashboardFindAStudioPage>();
            return app;
        }

        /// <summary>
        /// Where keeps the order in which Texts returns the names, so the equality assertions check
        /// the ranking that the app reports.
        /// </summary>
        private static string[] Results(RunningApp app) => app.Texts().Where(t => Studios.Contains(t)).ToArray();

        [Fact]
        public void SearchListsTheNearestFirstAndAStudioShowsItsMapAndLinks()
        {
            using var app = AtStudios();
            // An empty search gives the postcode message, an unknown postcode gives the retrieval
            // error, and "YO1" lists all four studios, nearest first.
            app.Tap("Search");
            app.ExpectMessage("Please enter a valid postcode.");
            app.Type("Search by postcode/city", "ZZ9 9ZZ");
            app.Tap("Search");
            app.ExpectMessage("There was an error retrieving your nearest studios.");
            app.Type("Search by postcode/city", "YO1");
            app.Tap("Search");
            app.WaitUntilShown("Search Results");
            Assert.Equal(new[] { "York Minster", "Leeds City", "Sheffield Fargate", "Manchester Piccadilly" }, Results(app));

            // Opening the studio twice shows that revisiting the page does not add duplicate pins:
            // there are still four, and the map is centred on Leeds at latitude 53.7983.
            for (var visit = 0; visit < 2; visit++)
            {
                app.Tap("Leeds City");
                var page = app.Screen<DashboardStudioPage>();
                Assert.True(app.Device.WaitFor(() => ((Xamarin.Forms.Maps.Map)page.FindByName("map")).Pins.Count == 4));
                Assert.Equal(53.7983, app.Device.Run(() => ((Xamarin.Forms.Maps.Map)page.FindByName("map")).VisibleRegion.Center.Latitude));
                app.Device.Back();
                app.Screen<DashboardFindAStudioPage>();
            }

            app.Tap("Leeds City");
            var studio = app.Screen<DashboardStudioPage>();
            // Clicking a pin switches the details to that studio; York Minster has no 3D Tour and
            // no extra info, while Sheffield Fargate has both.
            app.Device.Run(() => ((Xamarin.Forms.Maps.Map)studio.FindByName("map")).Pins.Single(p => p.Label == "York Minster").SendMarkerClick());
            app.WaitUntilShown("York Minster");
            Assert.False(app.Shows("3D Tour"));
            app.Tap("View shop & pricing details");
            app.WaitUntilShown("There is no additional info available for this studio.");
            app.Tap("Dismiss");
            app.Screen<DashboardStudioPage>();
            app.Device.Run(() => ((Xamarin.Forms.Maps.Map)studio.FindByName("map")).Pins.Single(p => p.Label == "Sheffield Fargate").SendMarkerClick());
            app.WaitUntilShown("Sheffield Fargate");
            app.Tap("3D Tour");
            app.Screen<WebOverlayPopupPage>();
            app.Device.Back();
            app.Screen<DashboardStudioPage>();
            app.Tap("View shop & pricing details");
            app.Screen<WebOverlayPopupPage>();
            app.Device.Back();
            app.Screen<DashboardStudioPage>();
            app.Tap("Navigate to this studio");
            // Navigation uses the studio selected last, so the log entry carries the Sheffield
            // coordinates.
            Assert.True(app.Device.WaitFor(() => DeviceActions.Log.Contains("Map.OpenAsync 53.3816,-1.4684 Sheffield Fargate")));
        }

        [Fact]
        public void AutodetectListsTheThreeNearestOrSaysWhyItCannot()
        {
            using var app = AtStudios();
            app.Tap("Auto-detect my location");
            // Before any location variable is set, the app reports that location is disabled.
            app.ExpectMessage("Location is disabled on your device.");

            // Denying LocationWhenInUse through the variable changes the message to the permission
            // one.
            Environment.SetEnvironmentVariable("SYMENIX_DENIED_PERMISSIONS", "LocationWhenInUse");
            app.Tap("Auto-detect my location");
            app.ExpectMessage("You have denied the location permission for this app.");

            // With the denial cleared and a point near Sheffield supplied, only the three nearest
            // studios are listed, so York Minster, the farthest, is dropped.
            Environment.SetEnvironmentVariable("SYMENIX_DENIED_PERMISSIONS", null);
            Environment.SetEnvironmentVariable("SYMENIX_LOCATION", "53.39,-1.47");
            app.Tap("Auto-detect my location");
            app.WaitUntilShown("Search Results");
            Assert.Equal(new[] { "Sheffield Fargate", "Leeds City", "Manchester Piccadilly" }, Results(app));
        }
    }
}
