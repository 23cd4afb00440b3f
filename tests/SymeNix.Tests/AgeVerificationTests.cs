/*
 * Tests age verification through the camera pages and the request to update the account photo.
 * Each test checks the dashboard banner and the VerificationStatus stored for the member. The test
 * endpoints under test/members approve or reject a submission, or raise an app request, in place
 * of the back office; RefreshUntilShown then waits for the app to pick up the change. The final
 * theory checks ProfileViewModel's banner properties directly, without running the app.
 */
using SymeNix.Common.Enumerations;
using SymeNix.Features;
using SymeNix.Features.AgeVerification;
using SymeNix.Features.Dashboard;
using SymeNix.Features.Home;
using SymeNix.Features.UpdateProfilePicture;
using SymeNix.Services.Account;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Jobs: verify age through the camera pages, and update the account photo.</summary>
    [Collection("app")]
    public class AgeVerificationTests
    {
        /// <summary>
        /// The ageVerified seed flag decides which banner appears. No screen is awaited here, so
        /// each test waits for its own banner.
        /// </summary>
        private static RunningApp SignedIn(bool ageVerified)
        {
            var app = new RunningApp();
            app.CreateMember("sam@example.com", "password1", "07700900200", ageVerified);
            app.Launch().SignIn("sam@example.com", "password1");
            return app;
        }

        /// <summary>
        /// Reads the stored status as an int, which is compared with the MobileVerificationStatus
        /// enum cast to int.
        /// </summary>
        private static int Status(RunningApp app) =>
            app.Member("sam@example.com").GetProperty("Profile").GetProperty("VerificationStatus").GetInt32();

        [Fact]
        public void MemberVerifiesAgeThroughTheCamerasAndIsApproved()
        {
            using var app = SignedIn(ageVerified: false);
            // The studio Login tab cannot be tapped while age is unverified.
            Assert.False(app.TapTab("Login"));
            app.WaitUntilShown("Please verify your age");
            app.Tap("Please verify your age");
            app.Screen<AgeVerificationRequiredPopupPage>();
            app.Tap("Verify now");
            app.Screen<VerifyAgeTakeProfilePhotoPage>();
            app.Tap("Take Photo");
            app.Screen<VerifyAgeTakeVideoPage>();
            app.Tap("Continue");
            // After Continue and a short pause, the video page must still be on top, so Continue
            // does not leave the page before a recording exists.
            System.Threading.Thread.Sleep(300);
            Assert.IsType<VerifyAgeTakeVideoPage>(app.Top);
            // Held past the countdown, which ends that recording; the next one lasts as long as it is held.
            app.Hold("Hold to record", 6000);
            app.WaitUntilShown("Record again (optional)", 5000);
            // The second hold runs on a background task so the screen can be inspected mid-hold.
            // At 1800 ms into a 2500 ms hold, a single digit must be on screen. The task is
            // awaited before Continue.
            var holding = System.Threading.Tasks.Task.Run(() => app.Hold("Record again (optional)", 2500));
            System.Threading.Thread.Sleep(1800);
            Assert.Contains(app.Texts(), text => text.Length == 1 && char.IsDigit(text[0]));
            holding.Wait();
            app.Tap("Continue");
            app.Screen<VerifyAgeTakeDocumentPhotoPage>();
            app.Tap("Which ID can I use?");
            app.Screen<TypesOfIdPopupPage>();
            app.Tap("Confirm");
            app.Screen<VerifyAgeTakeDocumentPhotoPage>();
            app.Tap("Take Photo");

            // Taking the document photo submits the attempt and returns to home with the Pending
            // banner and Pending status.
            app.Screen<DashboardHomePage>();
            app.WaitUntilShown("Pending Verification");
            Assert.Equal((int)MobileVerificationStatus.Pending, Status(app));

            app.Post("test/members/sam@example.com/age-check", new { Approve = true });
            app.RefreshUntilShown("Account verified, ready to use");
            // Once approval has reached the app, the Login tab becomes tappable.
            Assert.True(app.TapTab("Login"));
            app.Screen<DashboardSignInPage>();
            // Tapping the approved banner hides it, and after a relaunch and a short pause it is
            // still hidden, so the dismissal persists across launches.
            app.Tap("Account verified, ready to use");
            Assert.True(app.Device.WaitFor(() => !app.Shows("Account verified, ready to use")));
            app.Launch().Screen<DashboardHomePage>();
            System.Threading.Thread.Sleep(500);
            Assert.False(app.Shows("Account verified, ready to use"));
        }

        [Fact]
        public void MemberCanLeaveTheIdStepToVerifyLater()
        {
            using var app = SignedIn(ageVerified: false);
            app.WaitUntilShown("Please verify your age");
            app.Tap("Please verify your age");
            app.Tap("Verify now");
            // Steps through the profile photo and video pages to reach the document photo page.
            app.CapturePhotoAndVideo();
            app.Tap("Verify later");
            app.Screen<VerifyLaterPopupPage>();
            // Cancel in the popup returns to the document page. Only the popup's own "Verify
            // later" leaves, and it leaves the status at Required.
            app.Tap("Cancel");
            app.Screen<VerifyAgeTakeDocumentPhotoPage>();
            app.Tap("Verify later");
            app.Screen<VerifyLaterPopupPage>();
            app.Tap("Verify later");
            app.Screen<DashboardHomePage>();
            Assert.Equal((int)MobileVerificationStatus.Required, Status(app));
        }

        [Fact]
        public void RejectedAttemptShowsItsReasonAndCanBeMadeAgain()
        {
            using var app = SignedIn(ageVerified: false);
            // Posts one-byte images straight to the API, skipping the camera pages, so the
            // rejection has a submission to act on.
            app.AsMember("sam@example.com", "password1").Post("api/Account/VerifyAge", new { ProfileImage = new byte[] { 1 }, DocumentImage = new byte[] { 2 }, Video = new byte[] { 3 } });
            app.Post("test/members/sam@example.com/age-check", new { Approve = false, Reason = "the photo was blurred" });
            app.RefreshUntilShown("Age verification failed");
            app.Tap("Age verification failed");
            app.Screen<AgeVerificationRejectedPopupPage>();
            app.WaitUntilShown("the photo was blurred");
            // After a rejection, "Verify again" restarts at the first camera page.
            app.Tap("Verify again");
            app.Screen<VerifyAgeTakeProfilePhotoPage>();
        }

        [Fact]
        public void DeniedCameraIsExplainedAndThePageCloses()
        {
            using var app = SignedIn(ageVerified: false);
            // Marks the camera as denied for this process before "Verify now" is tapped.
            System.Environment.SetEnvironmentVariable("SYMENIX_DENIED_PERMISSIONS", "Camera");
            app.WaitUntilShown("Please verify your age");
            app.Tap("Please verify your age");
            app.Screen<AgeVerificationRequiredPopupPage>();
            app.Tap("Verify now");
            // The denial shows a native alert. Accepting it closes the flow and returns to home.
            Assert.True(app.Device.WaitFor(() => Platform.CurrentAlert?.Title == "Unable to proceed"));
            app.Device.Answer(true);
            app.Screen<DashboardHomePage>();
        }

        [Fact]
        public void MemberAskedForANewPhotoTakesAndUploadsIt()
        {
            using var app = SignedIn(ageVerified: true);
            app.Post("test/members/sam@example.com/app-request", new { Flags = (int)MobileAppRequest.RequestUpdateAccountPhoto });
            app.RefreshUntilShown("Please update your account photo");
            app.Tap("Please update your account photo");
            var page = app.Screen<UpdateProfilePhotoPage>();
            app.Tap("Take Photo");
            app.WaitUntilShown("Retake Photo");
            // After a photo is taken, the preview image must be visible and a retake must be
            // offered.
            Assert.True(app.Device.WaitFor(() => ((Xamarin.Forms.Image)page.FindByName("CameraPreviewImage")).IsVisible));
            app.Tap("Retake Photo");
            app.Tap("Take Photo");
            app.Tap("Continue");
            app.WaitUntilShown("Picture Updated!");
            // Uploading the new photo clears the app request back to 0.
            Assert.Equal(0, app.Member("sam@example.com").GetProperty("Profile").GetProperty("AppRequest").GetInt32());
        }

        /// <summary>
        /// Each row gives a status, an app request, a guest flag and the expected banner text. A
        /// guest with UploadSubmitted gets empty text.
        /// </summary>
        [Theory]
        [InlineData(MobileVerificationStatus.Required, MobileAppRequest.NoAction, false, "Please verify your age")]
        [InlineData(MobileVerificationStatus.Pending, MobileAppRequest.NoAction, false, "Pending Verification")]
        [InlineData(MobileVerificationStatus.Rejected, MobileAppRequest.NoAction, false, "Age verification failed")]
        [InlineData(MobileVerificationStatus.Approved, MobileAppRequest.NoAction, false, "Account verified, ready to use")]
        [InlineData(MobileVerificationStatus.Approved, MobileAppRequest.RequestUpdateAccountPhoto, false, "Age verification: action needed")]
        [InlineData(MobileVerificationStatus.Approved, MobileAppRequest.RequestUpdateId, false, "Age verification: action needed")]
        [InlineData(MobileVerificationStatus.UploadSubmitted, MobileAppRequest.NoAction, true, "")]
        public void BannerFollowsTheVerificationState(MobileVerificationStatus status, MobileAppRequest request, bool guest, string text)
        {
            // The expected flags are derived from the inputs. For example, Approved with
            // RequestUpdateId shows the action-needed banner but not the approved banner, because
            // the approved banner needs NoAction.
            var profile = new ProfileViewModel { VerificationStatus = status, AppRequest = request, IsGuest = guest };
            Assert.Equal(text, profile.AgeVerificationNotificationText);
            Assert.Equal(status == MobileVerificationStatus.Required, profile.IsVerificationRequired);
            Assert.Equal(status == MobileVerificationStatus.Rejected || request == MobileAppRequest.RequestUpdateId, profile.ShowAttemptRejectedOrActionNeeded);
            Assert.Equal(status == MobileVerificationStatus.Approved && request == MobileAppRequest.NoAction, profile.ShowAgeVerificationApprovedNotification);
            Assert.Equal(request == MobileAppRequest.RequestUpdateAccountPhoto, profile.ShowRequestUpdateProfilePictureNotification);
        }
    }
}
