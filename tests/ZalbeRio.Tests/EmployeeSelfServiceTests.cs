/*
 * Drives a signed-in employee session through the self-service screens by sending scripted
 * commands to AppSession, then checks both the rendered screen text and the records in
 * session.Store. Every test starts from SignedIn, so its commands run from the home page. Some
 * tests change the store between commands, such as giving a shift to another employee or removing
 * a document, to force a refusal and then check that the page lets the user try again. Signature
 * finds the stored signature for an onboarding document from the digit that ends the document's
 * id.
 */
using ZalbeRio.Server;

namespace ZalbeRio.Tests
{
    /// <summary>
    /// Emma's own jobs: available jobs (E07), time off (E10), notifications (E11), profile (E12)
    /// and onboarding documents (E13).
    /// </summary>
    public class EmployeeSelfServiceTests
    {
        /// <summary>
        /// Fixed ids that must match records already in the store: Emma is the signed-in employee
        /// and Dishwasher is the shift opened from the Available Jobs search.
        /// </summary>
        private static readonly Guid Emma = new Guid("e0000000-0000-0000-0000-000000000001");
        private static readonly Guid Dishwasher = new Guid("f0000000-0000-0000-0000-000000000014");
        /// <summary>
        /// Command that flips the uniform toggle; the Request button stays disabled until it has
        /// been sent.
        /// </summary>
        private const string Uniform = "toggle I have the required uniform for this job.";

        /// <summary>
        /// Returns a session on the home page; after ten rounds the loop stops and the assertion
        /// fails the test instead of letting it go on from some other page.
        /// </summary>
        private static AppSession SignedIn()
        {
            var session = new AppSession();
            session.SignIn("employee@example.com");

            // The sign-in page may still be closing; then the home page's Sign In goes on to the dashboard.
            for (int i = 0; i < 10 && !session.Screen.Contains("[=] Home"); i++)
            {
                // If the home page's sign-in button is showing it is tapped, otherwise the loop
                // waits 300 ms for the sign-in page to finish.
                session.Run(session.Screen.Contains("[LogInNewButton]") ? "tap LogInNewButton" : "wait 300");
            }

            Assert.Contains("[=] Home", session.Screen);
            return session;
        }

        /// <summary>
        /// Appends the document digit to the shared prefix, so document "2" gives the id ending in
        /// 0002; the argument must be one digit.
        /// </summary>
        private static SignatureRecord Signature(AppSession session, string document)
        {
            return session.Store.Signature(Emma, "dc000000-0000-0000-0000-00000000000" + document);
        }

        [Fact]
        public void AvailableJobShowsItsPinAndIsRequestedThenUnrequested()
        {
            using var session = SignedIn();
            // The uniform toggle has not been sent yet, so Request is still disabled.
            var screen = session.Run("menu", "tap Available Jobs", "tap Search", "tap Dishwasher");
            Assert.Contains("Map, pins: \"Acme Foods\"", screen);
            Assert.Contains("Button \"Request\" [disabled]", screen);

            // After the toggle, Request adds the employee's id to the shift's request list and the
            // button turns to Unrequest.
            screen = session.Run(Uniform, "tap Request");
            Assert.Contains("Button \"Unrequest\"", screen);
            Assert.Contains(Emma, session.Store.Shift(Dishwasher).Requests);

            session.Run("tap Unrequest");
            Assert.Empty(session.Store.Shift(Dishwasher).Requests);
            // No crash may have been recorded on the phone during the whole session.
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public void RefusedRequestShowsTheMessageAndRequestCanBeTappedAgain()
        {
            using var session = SignedIn();
            session.Run("tap Available Jobs", "tap Search", "tap Dishwasher", Uniform);
            // Giving the shift to another employee after the page has loaded makes the request be
            // refused when Request is tapped, though the page still shows the job as open.
            session.Store.Shift(Dishwasher).EmployeeId = Guid.NewGuid();

            Assert.Contains("The job cannot be requested at this time.", session.Run("tap Request"));
            var screen = session.Run("answer OK");
            Assert.Contains("Button \"Request\"", screen);
            // After the alert is dismissed the button must be enabled again so the request can be
            // retried.
            Assert.DoesNotContain("Button \"Request\" [disabled]", screen);
        }

        [Fact]
        public void ShowMoreLoadsTheNextPageOfAvailableJobs()
        {
            using var session = SignedIn();
            // Adds 30 shifts, 10 minutes apart, ten days ahead to the second order, reusing its
            // first shift's position, so the search returns more rows than fit on one page.
            var order = session.Store.Orders[1];
            for (int i = 0; i < 30; i++)
            {
                var start = DateTime.Today.AddDays(10).AddHours(6).AddMinutes(10 * i);
                order.Shifts.Add(new ShiftRecord { Id = Guid.NewGuid(), PositionId = order.Shifts[0].PositionId, ShiftStart = start, ShiftEnd = start.AddHours(4), Order = order });
            }

            var screen = session.Run("tap Available Jobs", "tap Search");
            // Rows count from 0, so the first page holds 25 rows.
            Assert.Contains("row 24:", screen);
            Assert.DoesNotContain("row 25:", screen);

            screen = session.Run("tap Show More");
            // Row 34 appears and Show More is gone, so no further page remains.
            Assert.Contains("row 34:", screen);
            Assert.DoesNotContain("Button \"Show More\"", screen);
        }

        [Fact]
        public void TimeOffNeedsAReasonAndIsStored()
        {
            using var session = SignedIn();
            var start = DateTime.Today.AddDays(3);
            // A start date and an end date two days later fill the day count with 3, counting both
            // the first and the last day.
            session.Run("menu", "tap Request Time Off", $"date StartDatePicker {start:yyyy-MM-dd}", $"date EndDatePicker {start.AddDays(2):yyyy-MM-dd}");
            Assert.Contains("Entry text=\"3\"", session.Screen);
            // Submitting with no reason raises an alert, which "answer OK" dismisses before the
            // reason is typed.
            Assert.Contains("give a reason", session.Run("tap Submit"));

            var screen = session.Run("answer OK", "type Reason* \"Family visit\"", "tap Submit");
            Assert.Contains("Your time off request was sent.", screen);
            var leave = Assert.Single(session.Store.Leaves);
            // Only the date part of StartDate is compared, so a time of day stored with it does
            // not affect the check.
            Assert.Equal((start, 3, "Family visit"), (leave.StartDate.Date, leave.Days, leave.Reason));
        }

        [Fact]
        public void NotificationsAreListedAndThenCountAsRead()
        {
            using var session = SignedIn();
            var screen = session.Run("tap Notifications");
            Assert.Contains("row 0: Time slip overdue", screen);
            Assert.Contains("row 2: Welcome to RenreFen", screen);

            screen = session.Run("back");
            // Carriage returns are removed so the label and its value match on adjacent lines;
            // once the list has been viewed, the dashboard's unread count must be 0.
            Assert.Contains("Label \"Unread Notifications\"\n|   Label \"0\"", screen.Replace("\r", ""));
        }

        [Fact]
        public void ProfileChangeIsSavedAndAnEmptyZipCodeIsRefused()
        {
            using var session = SignedIn();
            // The picker command sets the state, and Update writes both the city and the state to
            // the stored employee.
            session.Run("menu", "tap Profile", "type City \"Plano\"", "pick picker OK", "tap Update");
            var employee = session.Store.Employee(Emma);
            Assert.Equal(("Plano", "OK"), (employee.City, employee.State));

            // The zip entry is addressed by the text it currently shows; the refused update must
            // leave the stored zip unchanged.
            var screen = session.Run("type 75202 \"\"", "tap Update");
            Assert.Contains("Zip Code is required", screen);
            Assert.Equal("75202", employee.Zip);
        }

        [Fact]
        public void PlainDocumentIsSignedWithANameAndThenShowsTheSignature()
        {
            using var session = SignedIn();
            session.Run("tap Documents", "tap Employee Policy", "tap Sign");
            // Answering the name prompt with nothing typed gives the name alert.
            Assert.Contains("Please Enter Name", session.Run("answer OK"));

            // Offline nothing is signed, and Sign stays for another try.
            var screen = session.Run("answer OK", "offline", "tap Sign", "type x \"Emma Worker\"", "answer OK", "answer OK");
            Assert.DoesNotContain("Document Signed Successfully", screen);
            Assert.Contains("Button \"Sign\"", screen);

            // Back online, the same steps store the typed name as the signature for document 2,
            // and reopening the document shows that name.
            session.Run("online", "tap Sign", "type x \"Emma Worker\"", "answer OK", "answer OK");
            Assert.Equal("Emma Worker", Signature(session, "2").Signature);
            screen = session.Run("back", "tap Employee Policy");
            Assert.Contains("Label \"Emma Worker\"", screen);
        }

        [Fact]
        public void RejectedFormShowsTheNotesIsCheckedFieldByFieldThenSigned()
        {
            using var session = SignedIn();
            // Opening the form shows the notes stored with its rejection.
            Assert.Contains("Section 1 is incomplete: please add your address.", session.Run("tap Documents", "tap Form I-9"));
            // The impossible date is reported only when the next field is typed, so each field is
            // checked as the user moves past it.
            session.Run("type Date of Birth (MM/DD/YYYY) \"13452000\"");
            Assert.Contains("Date of Birth should be a valid date (MM/DD/YYYY).", session.Run("type Social Security Number \"12345\""));
            // A five-digit SSN gets its own error once another field is typed.
            Assert.Contains("SSN should be 9 digits.", session.Run("answer OK", "type Social Security Number \"12345\"", "type First Name \"Emma\""));

            // With Last Name still empty, Sign is refused with a prompt for it.
            session.Run("answer OK", "tap Sign");
            Assert.Contains("Please enter Last Name.", session.Run("answer OK"));
            // Every required field is filled in, with the date and SSN typed as bare digits.
            session.Run("answer OK", "type Last Name \"Worker\"", "type First Name \"Emma\"", "type Address \"701 Ross Ave\"", "type City or Town \"Dallas\"", "type State \"TX\"",
                "type Zip Code \"75202\"", "type Date of Birth (MM/DD/YYYY) \"01021990\"", "type Social Security Number \"123456789\"",
                "pick Citizenship Status A citizen of the United States", "tap Sign");
            Assert.Contains("Document Signed Successfully", session.Run("answer OK"));

            var detail = Signature(session, "1").Detail;
            // The stored detail holds the SSN with dashes and the date of birth parsed from
            // MMDDYYYY, so 01021990 becomes 2 January 1990.
            Assert.Equal(("Worker", "123-45-6789", new DateTime(1990, 1, 2)), (detail.A_LastName, detail.A_USSSN, detail.A_DOB));
        }

        [Fact]
        public void IdDocumentIsSignedWithTwoPhotos()
        {
            using var session = SignedIn();
            session.Run("tap Documents", "tap ID Information", "pick IDPICKER Driver's License", "tap Take Photo");
            // With only one ID type and one photo, Sign asks for both.
            Assert.Contains("Enter Both ID Details.", session.Run("tap Sign"));

            // A refused upload is not shown as signed, and Sign stays for another try.
            var document = session.Store.Document("dc000000-0000-0000-0000-000000000004");
            // Removing the document record makes the upload fail with the server error; adding it
            // back lets the same steps succeed.
            session.Store.Documents.Remove(document);
            session.Run("answer OK", "pick IDPICKER2 Social Security Card", "tap Take Second Photo", "tap Sign", "type x \"Emma Worker\"");
            Assert.Contains("An error occurred while communicating with the server.", session.Run("answer OK"));

            session.Store.Documents.Add(document);
            session.Run("answer OK", "tap Sign", "type x \"Emma Worker\"");
            Assert.Contains("Document Signed Successfully", session.Run("answer OK"));
            // Both photos are stored with the signature.
            Assert.Equal(2, Signature(session, "4").Images.Count);
        }
    }
}
