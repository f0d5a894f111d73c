/*
 * Runs customer jobs against the seeded orders, with a fresh session per test. Customer signs in,
 * taps Sign In again if the home title bar is not showing, and then runs the test's own commands.
 * So every test's assertions start from the customer home. In gives dates relative to today, so
 * order and shift dates land inside the windows the app checks whenever the tests run.
 */
namespace ZalbeRio.Tests
{
    /// <summary>Jobs C01-C11, signed in as the seeded customer (orders 5001-5005, three overdue slips).</summary>
    public class CustomerTests
    {
        private static AppSession Customer(params string[] lines)
        {
            var session = new AppSession();
            session.SignIn("customer@example.com");
            if (!session.Screen.Contains("title bar: [=] Home"))
            {
                session.Run("tap Sign In");
            }

            session.Run(lines);
            return session;
        }

        /// <summary>
        /// In(10), run on the 1st of a 31-day month, gives the 11th as yyyy-MM-dd, the same form
        /// the date commands are given elsewhere.
        /// </summary>
        private static string In(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        [Fact]
        public void DashboardShowsTheSummary()
        {
            using var s = Customer();
            // The screen text indents nested labels with "|   ", so each summary is matched as a
            // title label directly followed by its count label.
            Assert.Contains("Label \"Filled Orders\"\n|   Label \"1\"\n|   Label \"Open Orders\"\n|   Label \"2\"", s.Screen);
            Assert.Contains("Label \"Unapproved Slips\"\n|   Label \"3\"", s.Screen);
            Assert.Contains("toolbar: [Create Order] [Call RenreFen]", s.Screen);
        }

        [Fact]
        public void CreateOrderChecksThePositionAndPlacesAllItems()
        {
            using var s = Customer("tap Create Order", "tap Place Order");
            Assert.Contains("\"Please choose a position.\"", s.Screen);

            // An end date 100 days ahead must trip the 90-day limit on an item.
            s.Run("answer OK", "pick Position General Labor", $"date EndDatePicker {In(100)}", "tap Place Order");
            Assert.Contains("\"An item can span at most 90 days.\"", s.Screen);

            s.Run("answer OK", "type Quantity \"2\"", "pick Position Dishwasher", $"date StartDatePicker {In(10)}", $"date EndDatePicker {In(11)}", "tap Add More", "answer OK");
            // Add More must clear the position picker for the next item.
            Assert.Contains("Picker null selected=null", s.Screen);

            s.Run("pick Position Banquet", $"date EndDatePicker {In(10)}", "tap Place Order");
            Assert.Contains("\"Order 5006 was placed.\"", s.Screen);

            s.Run("answer OK");
            // Dishwasher with quantity 2 over days 10 and 11 gives 2 × 2 = 4 open lines, and the
            // one-day Banquet item gives 1. Split's length minus one counts the occurrences.
            Assert.Equal(4, s.Screen.Split("| Dishwasher | Open").Length - 1);
            Assert.Single(s.Screen.Split("| Banquet Server | Open").Skip(1));
        }

        [Fact]
        public void OrderSearchListsTheOrdersOfTheRange()
        {
            using var s = Customer("menu", "tap Order Search", "tap Search");
            Assert.Contains("Order No: | 5002", s.Screen);
            Assert.Contains("Order No: | 5005", s.Screen);

            // The default range lists 5002 and 5005. A range in 2030 finds nothing.
            s.Run("back", "date StartDate 2030-01-01", "date EndDate 2030-02-01", "tap Search");
            Assert.Contains("Label \"No orders found\"", s.Screen);
        }

        [Fact]
        public void FilledOrderShowsItsShiftsAndOnlyCopyAndCall()
        {
            using var s = Customer("tap View Current Orders", "pull", "tap 5005");
            // The newline after the last button shows that the toolbar holds only these two
            // buttons.
            Assert.Contains("toolbar: [Copy Order] [Call RenreFen]\n", s.Screen);
            Assert.Contains("Dishwasher | Omar Helper", s.Screen);
            Assert.Contains("Banquet Server | Emma Worker", s.Screen);
            Assert.Empty(s.Phone.Crashes);
        }

        [Fact]
        public void CancelOrderRefusesTomorrowAndCancelsLater()
        {
            using var s = Customer("tap View Current Orders", "tap 5002", "tap Cancel Order");
            // The message shows that 5002 starts today or tomorrow, so it is refused. 5003 is
            // cancelled, leaving exactly one Canceled status in the list.
            Assert.Contains("\"Orders that start today or tomorrow cannot be cancelled in the app. Please call us.\"", s.Screen);

            s.Run("answer OK", "back", "tap 5003", "tap Cancel Order", "answer Yes");
            Assert.Contains("title bar: <- Orders", s.Screen);
            Assert.Single(s.Screen.Split("Status: | Canceled").Skip(1));
        }

        [Fact]
        public void CopyOrderOpensTheCopy()
        {
            using var s = Customer("tap View Current Orders", "tap 5005", "tap Copy Order", "answer Yes", "answer View");
            // The copy gets 5006, the number after the seeded 5001 to 5005.
            Assert.Contains("Label \"5006\"", s.Screen);
            Assert.Contains("Dishwasher | Open", s.Screen);
        }

        [Fact]
        public void AddToOrderAddsTheShifts()
        {
            using var s = Customer("tap View Current Orders", "tap 5003", "tap Add To Order", "pick Position Dishwasher", $"date StartDatePicker {In(6)}", $"date EndDatePicker {In(6)}", "tap Place Order");
            Assert.Contains("\"The shifts were added to order 5003.\"", s.Screen);

            s.Run("answer OK");
            // The added Dishwasher shift must appear as open on order 5003.
            Assert.Contains("8:00 AM - 4:00 PM | Dishwasher | Open", s.Screen);
        }

        [Fact]
        public void ShiftEditsOnlyAValidOpenShiftAndShowsTheWorker()
        {
            using var s = Customer("tap View Current Orders", "tap 5003", "tap Banquet Server", "time 1 16:00");
            // An end of 16:00 on the start's day comes before that Banquet Server shift's 5:00 PM
            // start, so Update is disabled.
            Assert.Contains("'Update' is disabled", s.Run("tap Update"));

            // Ending on the next day, earlier than the start, runs past midnight.
            s.Run($"date End {In(6)}", "time 1 01:00", "tap Update");
            // Moving the end date one day on with 01:00 gives a valid shift from 5:00 PM to 1:00
            // AM.
            Assert.Contains("5:00 PM - 1:00 AM | Banquet Server | Open", s.Screen);

            s.Run("tap Emma Worker");
            Assert.Contains("Image (picture) [EmployeeImage]", s.Screen);
            // A worker's view shows the picture and has no Update button.
            Assert.DoesNotContain("Button \"Update\"", s.Screen);
        }

        [Fact]
        public void CancelShiftRefusesTomorrowAndCancelsLater()
        {
            using var s = Customer("tap View Current Orders", "tap 5002", "tap 10:00 AM", "tap Cancel Shift");
            // 5002's 10:00 AM shift starts too soon to cancel. The later Dishwasher shift on 5003
            // is cancelled and then shows Canceled.
            Assert.Contains("\"Shifts that start today or tomorrow cannot be cancelled in the app. Please call us.\"", s.Screen);

            s.Run("answer OK", "back", "back", "tap 5003", "tap Dishwasher", "tap Cancel Shift", "answer Yes");
            Assert.Contains("4:00 PM - 10:00 PM | Dishwasher | Canceled", s.Screen);
        }

        [Fact]
        public void TimeSlipFromTheShiftIsCheckedAndConfirmed()
        {
            using var s = Customer("menu", "tap Order Search", $"date StartDate {In(-20)}", "tap Search", "tap 5001", "tap Omar Helper", "tap Go To Time Slip", "time Out 06:00", "tap Confirm");
            // The search starts 20 days back so that 5001 is listed. A time out of 06:00 comes
            // before the 7:00 AM time in and is refused.
            Assert.Contains("Time out must be after time in.", s.Screen);

            s.Run("answer OK", "time Out 14:30", "type Comments \"left early\"", "type 0.5 \"0\"", "tap Confirm");
            Assert.Contains("Label \"7:00 AM - 2:30 PM\"", s.Screen);
            Assert.Contains("Label \"Customer\"", s.Screen);
            // The 0 typed into the field labelled 0.5 must reach the server's store as a break of
            // 0 on the shift that carries the comment.
            Assert.Equal(0, s.Store.Shifts.Single(x => x.Comments == "left early").Break);
        }

        [Fact]
        public void ApproveAllEmptiesTheOverdueList()
        {
            using var s = Customer("tap View All Unapproved Slips", "tap Approve All", "answer Yes");
            Assert.Contains("Label \"There are no time slips to confirm.\"", s.Screen);

            s.Run("back");
            // Approving all must also disable the dashboard's button for unapproved slips.
            Assert.Contains("Button \"View All Unapproved Slips\" [disabled]", s.Screen);
        }
    }
}
