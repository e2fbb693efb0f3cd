/*
 * Exercises login and the session: a wrong password, a locked user, remember-me, sign-up and help
 * links, biometric login, deep links, a forced update and the background timeout. Restart keeps
 * the phone's storage directory, so whatever the app stored, such as a remembered name or a key,
 * carries over to the next start. The keystore file is read straight from that directory to check
 * the biometric key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using AndroidApp.Source;
using Autofac;
using Shared.Source.Session;
using Xunit;

namespace Tests
{
    public class LoginTests : DeviceFixture
    {
        [Fact]
        public void AWrongPasswordShowsTheAppsAlertAndStaysOnLogin()
        {
            // Keeps LogIn's default user name and replaces only the password.
            LogIn(password: "wrong");

            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("message (TextView): Your username or password is incorrect.", Screen);
        }

        [Fact]
        public void TheLockedUserReachesTheFullScreenErrorWhoseLogOutStillWorksAfterARestartOfTheScreen()
        {
            // The user "larry" with the default password lands on the full-screen error, not the
            // plan picker.
            LogIn("larry");
            Assert.Contains("== FullScreenErrorActivity ==", Screen);

            // The app goes to the background and comes back before log out is tapped, so the
            // button must still work after that.
            Do("background", "foreground", "tap fullscreen_error_logout_button");
            Assert.Contains("== LoginActivity ==", Screen);
        }

        [Fact]
        public void RememberMeKeepsTheUserNameForTheNextStartAndClearingItForgetsIt()
        {
            // The switch is turned on before the credentials are sent, so this login is the one
            // remembered.
            Do("tap rememberMe");
            LogIn();
            Restart();
            Assert.Contains("username (TextInputEditText): jane", Screen);
            Assert.Contains("rememberMe (SwitchCompat): [on]", Screen);

            // The name is still filled in after the restart, so only the password is typed;
            // tapping the switch first turns it off.
            Do("tap rememberMe", "type password retire123", "tap loginButton");
            Restart();
            // The line ends right after the type, with no ": value" part, so the field is empty.
            Assert.Contains("username (TextInputEditText)\n", Screen);
        }

        [Fact]
        public void TheSignUpAndHelpLinksOpenTheBrowser()
        {
            Do("tap signUp");
            Assert.Contains("sent outside the app: android.intent.action.VIEW https://www.veldania.example/sign-up", Screen);

            // Back returns from the browser; loginHelp opens a dialog whose button2 leads to the
            // forgot-password page.
            Do("back", "tap loginHelp", "tap button2");
            Assert.Contains("sent outside the app: android.intent.action.VIEW https://www.veldania.example/forgot-password", Screen);
        }

        [Fact]
        public void BiometricsSwitchedOnInProfileLogTheUserInWithoutAPassword()
        {
            // The device gets a biometric enrolled, and the background and foreground steps bring
            // the app back after it.
            Do("biometric enroll", "background", "foreground");
            LogIn();
            // button2 closes the dialog shown after login; the switch in the profile turns on only
            // after a successful biometric check.
            Do("tap button2", "tap profileButtonContainer", "tap enable_biometrics", "biometric ok");
            Assert.Contains("enable_biometrics (Switch): [on]", Screen);
            // The key is stored under the alias KeyAliasBiometrics as base64 PKCS#8 and must
            // import as a 2048-bit RSA key.
            var keys = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDirectory, "keystore", "keys.json")));
            using (var key = RSA.Create())
            {
                key.ImportPkcs8PrivateKey(Convert.FromBase64String((string) keys["KeyAliasBiometrics"]["pkcs8"]), out _);
                Assert.Equal(2048, key.KeySize);
            }

            // button1 confirms the log out; a good biometric check then reaches the plan picker
            // without a password.
            Do("tap log_out_button", "tap button1", "tap biometricsLoginButton", "biometric ok");
            Assert.Contains("== PlanPickerActivity ==", Screen);

            // A failed check returns to login with the "Too many attempts" message.
            Do("tap profileButtonContainer", "tap log_out_button", "tap button1", "tap biometricsLoginButton", "biometric fail");
            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("Too many attempts", Screen);
        }

        [Fact]
        public void ALoginDeepLinkFillsInTheUserNameOnceAndAnotherHostDoesNothing()
        {
            Do("open employeemobileapp://login?username=sam");
            Assert.Contains("== LoginActivity ==", Screen);
            Assert.Contains("username (TextInputEditText): sam", Screen);

            // With "ref;" before it and two username values after it, the first one, ann, is the
            // one used.
            Do("open employeemobileapp://login?ref;username=ann;username=bob");
            Assert.Contains("username (TextInputEditText): ann", Screen);

            Do("tap rememberMe");
            LogIn();
            // After a remembered login and a log out, the field shows jane again.
            Do("tap profileButtonContainer", "tap log_out_button", "tap button1");
            Assert.Contains("username (TextInputEditText): jane", Screen);

            // The profile host fills in nothing, so after back the field still holds the
            // remembered name.
            Do("open employeemobileapp://profile?username=max", "back");
            Assert.Contains("username (TextInputEditText): jane", Screen);
        }

        [Fact]
        public void AServerMinimumBuildAboveTheAppsShowsTheForcedUpdateAlertWhichOpensTheStore()
        {
            // With the unchanged server data, no dialog is open at start.
            Assert.DoesNotContain("-- dialog --", Screen);

            // A minimum of 2 is enough for the alert, so the app's own build number is below it.
            RestartWithServerData(data => data["minimumSupportedBuildNumber"]["android"] = 2);
            Assert.Contains("A new version of the app is available.", Screen);

            Do("tap button1");
            Assert.Contains("sent outside the app: android.intent.action.VIEW market://details?id=com.veldania.employeemobileapp", Screen);
        }

        [Fact]
        public void ComingBackWithinTheTimeoutKeepsTheUserLoggedInAndPastItLogsThemOut()
        {
            LogIn();
            // Going to the background and straight back keeps the dashboard.
            Do("item planPickerRecyclerView 0", "background", "foreground");
            Assert.Contains("== BaseNavBarActivity ==", Screen);

            Do("background");
            // The app's 15 minutes in the background, as its clock sees them.
            var session = EmployeeMobileApp.Container.Resolve<IUserAccessController>();
            // The private timestamp is read and moved 16 minutes back through reflection, so the
            // next foreground sees more time gone by without any waiting.
            var backgrounded = typeof(UserAccessController).GetField("_lastBackgroundTimestamp", BindingFlags.Instance | BindingFlags.NonPublic);
            backgrounded.SetValue(session, ((DateTime) backgrounded.GetValue(session)).AddMinutes(-16));
            Do("foreground");
            Assert.Contains("== LoginActivity ==", Screen);
        }
    }
}
