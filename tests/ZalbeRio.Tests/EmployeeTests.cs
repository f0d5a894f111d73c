/*
 * Runs the employee and driver accounts through the dashboard, punch, schedule, job history, slip
 * and trip screens with scripted commands, then checks the rendered screen text. Start signs in
 * and, if the home title bar is not showing, waits and signs in again from the home page. Day
 * formats a date offset from today the way list rows show it, and Count counts how often a text
 * appears on screen. One test calls the API service on a background thread before tapping, so the
 * server already holds a punch when the page sends its own.
 */
namespace ZalbeRio.Tests
{
    public class EmployeeTests
    {
        private const string Emma = "employee@example.com";
        private const string Dan = "driver@example.com";

        private static AppSession Start(string email)
        {
            var session = new AppSession();
            session.SignIn(email);
            if (!session.Screen.Contains("title bar: [=] Home"))
            {
                // The version check's sign-in leaves the app on the home page: sign in from there.
                session.Run("wait 500", "tap LogInNewButton");
            }

            return session;
        }

        private static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("MMM d, yyyy");

        /// <summary>
        /// Splitting yields one more piece than there are matches, so two matches give three pieces
        /// and a count of 2.
        /// </summary>
        private static int Count(string screen, string text) => screen.Split(text).Length - 1;

        [Fact]
        public void DashboardShowsTheNextJobTheCountsAndOpensItsPages()
        {
            using var s = Start(Emma);
            Assert.Contains("Label \"Check in at the loading dock.\"", s.Screen);
            // The label and its value must appear on adjacent lines of the screen text.
            Assert.Contains("Label \"Upcoming Jobs\"\n|   Label \"4\"", s.Screen);
            Assert.Contains("Label \"Unapproved Slips\"\n|   Label \"1\"", s.Screen);
            Assert.DoesNotContain("Upcoming Trips", s.Screen);

            Assert.Contains("title bar: <- Notifications", s.Run("tap Notifications"));
            Assert.Contains("Button \"Punch In\"", s.Run("back"));
            Assert.Empty(s.Phone.Crashes);
        }

        [Fact]
        public void PunchInOnlyNearTheSiteThenPunchOutAfterConfirming()
        {
            using var s = Start(Emma);
            // The first location is out of range, so Punch In raises an alert instead of punching.
            s.Run("location 32.7910 -96.7790", "tap Punch In");
            Assert.Contains("ALERT \"Not At Job Site\"", s.Screen);

            // Due east of the site by 0.49 miles: in range only when the distance weighs longitude by latitude.
            s.Run("answer OK", "location 32.7830 -96.7875", "tap Punch In");
            Assert.Contains("Label \"In\"", s.Screen);

            s.Run("tap Punch Out");
            Assert.Contains("ALERT \"Confirm Punch Out\"", s.Screen);
            s.Run("answer Punch Out");
            Assert.Contains("Label \"Out\"", s.Screen);
            Assert.DoesNotContain("Button \"Punch", s.Screen);
        }

        [Fact]
        public async Task PunchErrorsShowTheServersMessage()
        {
            using var s = Start(Emma);
            // Punched in meanwhile, as from another phone.
            await Task.Run(() => App.Current.Services.ApiService.PunchIn(new Guid("f0000000-0000-0000-0000-000000000006")));
            s.Run("location 32.7830 -96.7790", "tap Punch In");
            Assert.Contains("ALERT \"Cannot Punch In\" \"You have already punched in for this job.\"", s.Screen);

            // After Refresh, a break of 20 is refused by the server, and its message is listed
            // under the issues heading.
            s.Run("answer OK", "tap Refresh", "type Break \"20\"", "tap Punch Out", "answer Punch Out");
            Assert.Contains("Please fix the following issues and try again:", s.Screen);
            Assert.Contains("The break must be between 0 and the length of the shift.", s.Screen);
        }

        [Fact]
        public void ConfirmingShiftsHidesTheirConfirmButtons()
        {
            using var s = Start(Emma);
            // On the dashboard, tapping Confirm removes its button.
            Assert.DoesNotContain("Button \"Confirm\"", s.Run("tap Confirm"));

            s.Run("tap Schedule");
            // Four shifts start unconfirmed, one Confirm leaves three, and Confirm All clears the
            // rest.
            Assert.Equal(4, Count(s.Screen, "[buttons: Confirm]"));
            Assert.Equal(3, Count(s.Run("tap Confirm"), "[buttons: Confirm]"));
            Assert.Equal(0, Count(s.Run("tap Confirm All Shifts Below"), "[buttons: Confirm]"));
        }

        [Fact]
        public void JobHistoryListsTheJobsThroughTheEndDate()
        {
            using var s = Start(Emma);
            s.Run("menu", "tap Job History");
            // The range runs from yesterday to tomorrow, and row 2 being tomorrow shows that the
            // end date is included.
            s.Run($"date StartDate {DateTime.Today.AddDays(-1):yyyy-MM-dd}", $"date EndDate {DateTime.Today.AddDays(1):yyyy-MM-dd}", "tap Search");
            Assert.Contains("row 0: " + Day(-1), s.Screen);
            Assert.Contains("row 2: " + Day(1), s.Screen);
            Assert.DoesNotContain("row 3", s.Screen);

            Assert.Contains("title bar: <- Job Details", s.Run("tap Warehouse Associate"));
        }

        [Fact]
        public void JobDetailsTurnWithThePhoneAndOpenDirections()
        {
            using var s = Start(Dan);
            s.Run("tap Return Trip Details");
            Assert.Contains("title bar: <- Job Details\n| toolbar: [Call RenreFen]\n|   Map, pins: \"Acme Foods\"", s.Screen);
            Assert.Contains("\"Emma Worker\" \"4100 Commerce St Dallas, TX 75226\" (32.783, -96.779)", s.Screen);
            // The direction tap hands the phone a geo URI built from the drop-off coordinates.
            Assert.Contains("[phone opens] geo:32.786,-96.8?", s.Run("tap DropOff Direction"));

            // After rotation the map follows the direction buttons in the screen text.
            s.Run("rotate");
            Assert.Contains("Button \"DropOff Direction\"\n|   Map, pins: \"Acme Foods\"", s.Screen);
            Assert.Contains("[phone opens] geo:32.783,-96.779?", s.Run("tap Pickup Direction"));
        }

        [Fact]
        public void OverdueSlipsListTheLateShiftAndOpenIt()
        {
            using var s = Start(Emma);
            s.Run("tap View Slips");
            Assert.Contains("row 0: " + Day(-1), s.Screen);
            Assert.DoesNotContain("row 1", s.Screen);
            Assert.Contains("Label \"Steel-toe boots required.\"", s.Run("tap Warehouse Associate"));
        }

        [Fact]
        public void DriverStartsAndEndsTodaysOutboundAndReturnTrips()
        {
            using var s = Start(Dan);
            // One Start Trip button is shown per leg; once both legs have been started and ended,
            // both show a disabled Trip Ended.
            Assert.Equal(2, Count(s.Screen, "Button \"Start Trip\""));
            s.Run("tap Start Trip", "tap End Trip", "tap Start Return Trip", "tap End Trip");
            Assert.Equal(2, Count(s.Screen, "Button \"Trip Ended\" [disabled]"));
            Assert.DoesNotContain("Start Return Trip", s.Screen);
        }

        [Fact]
        public void UpcomingTripsListTheLegsAndOpenTheirDetails()
        {
            using var s = Start(Dan);
            s.Run("tap Upcoming Trips");
            // Three legs are listed, and the first View Trip opens its drop-off details.
            Assert.Equal(3, Count(s.Screen, "[buttons: View Trip]"));
            s.Run("tap View Trip");
            Assert.Contains("Label \"Drop-Off Address\"\n|   Label \"4100 Commerce St, Dallas, TX 75226\"", s.Screen);
        }
    }
}
