/*
 * Checks the phone's Android side: pushes, device-token registration, reminders on resume, opening
 * notifications and rotation. Each test runs device commands in a fresh AppSession and matches the
 * text of the notification list, the server's installation list or the screen. SignedIn signs in
 * and taps Sign In only if the screen still offers it, so tests that use it start from the
 * signed-in home either way.
 */
namespace ZalbeRio.Tests
{
    public class AndroidTests
    {
        /// <summary>
        /// These are the last details on each expected notification line, matched exactly as the
        /// phone reports them.
        /// </summary>
        private const string Resources = "icon 2131165667, colour #FF1976D2";

        private static AppSession SignedIn(string email)
        {
            var session = new AppSession();
            session.SignIn(email);
            if (session.Screen.Contains("Button \"Sign In\""))
            {
                session.Run("tap Sign In");
            }

            return session;
        }

        [Fact]
        public void PushPostsItsOwnTextOrTheDefaultThatItsEventChooses()
        {
            using var session = new AppSession();
            // Entry 1 is the newest notification. With only an eventType, the text comes from that
            // event. With no eventType the generic text is used. alertTitle and alertBody override
            // both.
            Assert.Contains("1. \"ZalbeRio\" \"You have been assigned a new shift.\" (id 0, channel snapMiscChannel, " + Resources, session.Run("push eventType=jobAssigned", "notifications"));
            Assert.Contains("1. \"ZalbeRio\" \"Time slips are waiting for your confirmation.\"", session.Run("push eventType=timeConfirmationsOverdue", "notifications"));
            Assert.Contains("1. \"ZalbeRio\" \"You have a new notification.\"", session.Run("push orderId=1", "notifications"));
            Assert.Contains("1. \"Filled\" \"Order 5003 is filled.\"", session.Run("push eventType=jobAssigned alertTitle=Filled alertBody=\"Order 5003 is filled.\"", "notifications"));
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public async Task NewTokenRegistersThisDeviceWithTheServer()
        {
            using var session = new AppSession();
            session.Run("token tok-9");

            using var client = new HttpClient();
            // The server lists its installations as JSON. This device's id must be registered with
            // the new token and Platform 1, and the home page's static deviceTokenId must hold the
            // same token.
            var installations = await client.GetStringAsync("http://localhost:5080/api/notificationhub/installations");
            Assert.Contains("{\"DeviceId\":\"5f3c9a0e7b21d486\",\"RegistrationId\":\"tok-9\",\"Platform\":1", installations);
            Assert.Equal("tok-9", ZalbeRio.Pages.NewHomePage.deviceTokenId);
        }

        [Fact]
        public void ResumeRemindsACustomerOfOverdueTimeConfirmations()
        {
            using var session = SignedIn("customer@example.com");
            // Sleep then resume must post the customer's overdue-slip reminder, whose notification
            // id is the order number, 5001.
            var screen = session.Run("sleep", "resume", "notifications");
            Assert.Contains("1. \"ZalbeRio\" \"The time slip for order 5001 is waiting for your confirmation.\" (id 5001, channel snapMiscChannel, " + Resources, screen);
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public void ResumeRemindsNoEmployee()
        {
            using var session = SignedIn("employee@example.com");
            Assert.Contains("Button \"Punch In\"", session.Screen);
            // The same sleep and resume posts nothing for an employee.
            Assert.Contains("no notifications", session.Run("sleep", "resume", "notifications"));
        }

        [Fact]
        public void OpeningTheReminderOpensTheTimeConfirmationsAndLaterRemindersStillCome()
        {
            using var session = SignedIn("customer@example.com");
            // Opening the reminder while the app runs shows Time Confirmations. After back and
            // another sleep and resume a reminder is posted again, so opening one does not stop
            // later reminders.
            Assert.Contains("title bar: <- Time Confirmations", session.Run("sleep", "resume", "open 1"));
            Assert.Contains("1. \"ZalbeRio\" \"The time slip for order 5001", session.Run("back", "sleep", "resume", "notifications"));

            // Closed app: the tap starts it with the notification's extras.
            Assert.Contains("title bar: <- Time Confirmations", session.Run("back", "open 1"));
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public void OpeningTheLatestOrderFilledPushOpensItsOrder()
        {
            using var session = SignedIn("customer@example.com");
            // Two orderFilled pushes are sent. Entry 1 is the newer one, so opening it must show
            // order 5003.
            session.Run("push eventType=orderFilled orderId=d0000000-0000-0000-0000-000000000002", "push eventType=orderFilled orderId=d0000000-0000-0000-0000-000000000003");
            var screen = session.Run("open 1");
            Assert.Contains("title bar: <- Order", screen);
            Assert.Contains("Label \"5003\"", screen);

            // A reminder shown after it leaves the push its own order.
            screen = session.Run("back", "sleep", "resume", "open 2");
            // After the reminder is posted, the push has moved to entry 2 and still opens 5003.
            Assert.Contains("Label \"5003\"", screen);
        }

        [Fact]
        public void OrderFilledPushThatCannotOpenItsOrderSaysWhyOrWaits()
        {
            using var session = SignedIn("customer@example.com");
            // An order id the server does not know gives the could-not-be-loaded alert.
            session.Run("push eventType=orderFilled orderId=d0000000-0000-0000-0000-000000000099");
            Assert.Contains("\"The order could not be loaded.\"", session.Run("open 1"));

            // Offline the order opens at the next appearance after the connection is back.
            session.Run("answer OK", "push eventType=orderFilled orderId=d0000000-0000-0000-0000-000000000003", "offline", "open 1", "answer OK", "online");
            Assert.Contains("Label \"5003\"", session.Run("tap View Current Orders", "back"));
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public void RotatingSwitchesTheJobDetailsView()
        {
            using var session = SignedIn("employee@example.com");
            var portrait = session.Run("tap View Job");
            Assert.Contains("Map, pins", portrait);
            Assert.Contains("Label \"Schedule\"", portrait);
            // In portrait the map comes before the Schedule label in the screen text. Rotating
            // must reverse that order.
            Assert.True(portrait.IndexOf("Map, pins") < portrait.IndexOf("Label \"Schedule\""));

            var landscape = session.Run("rotate");
            Assert.Contains("Map, pins", landscape);
            Assert.Contains("Label \"Schedule\"", landscape);
            Assert.True(landscape.IndexOf("Map, pins") > landscape.IndexOf("Label \"Schedule\""));
        }
    }
}
