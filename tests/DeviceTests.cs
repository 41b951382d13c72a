/*
 * Starts the app for each test on a device that is disposed at the end. It checks the Login
 * screen, the refusal when a field is empty, and a full online login through to Home.
 */
using Android.Widget;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Xunit;

namespace SpeedLimit.Tests
{
    // The app on the stand-in device, driven as a person would (one device at a time: the Pms collection runs serially).
    [Collection("Pms")]
    public class DeviceTests
    {
        [Fact]
        public void Start_ShowsTheLoginScreen()
        {
            using var device = DeviceFixture.StartApp();

            Assert.EndsWith("(LIVE)", ((TextView)device.Find("text_version")).Text);
            var counties = (Spinner)device.Find("spinnerCounties");
            // The 32 rows are the placeholder plus 31 counties, which the screen dump reports as
            // (0 of 31).
            Assert.Equal(32, counties.Adapter.Count);
            Assert.True(counties.Enabled);
            var screen = device.Screen();
            Assert.Contains("Spinner spinnerCounties: (Please select your county) (0 of 31)", screen);
            Assert.Contains("EditText etUsername: hint \"Username\"", screen);
            Assert.Contains("EditText etPassword: hint \"Password\"", screen);
            Assert.Contains("Button btnLogin: \"Login\"", screen);
        }

        [Fact]
        public void Login_WithAnEmptyField_AsksForCredentials()
        {
            using var device = DeviceFixture.StartApp();

            device.Select("spinnerCounties", "Carlow CoCo");
            device.Type("etUsername", "surveyor");
            // The password is left empty, so the login stops with a toast.
            device.Tap("btnLogin");

            Assert.Contains("toast: Please enter your credentials", device.Screen());
        }

        [Fact]
        public void Login_Online_SyncsAndOpensHomeWithItsWarning()
        {
            using var device = DeviceFixture.StartApp();

            device.Select("spinnerCounties", "Carlow CoCo");
            device.Type("etUsername", "surveyor");
            device.Type("etPassword", "Survey1!");
            device.Tap("btnLogin");

            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Find("btnSync") != null), device.Screen());
            // A successful login grants permissions, shows Home's warning and leaves only Home on
            // the back stack, with the Login screen removed.
            Assert.Contains(device.Events, e => e.StartsWith("permissions granted"));
            Assert.Contains("dialog \"Warning\"", device.Screen());
            Assert.Single(device.Stack);
        }
    }
}
