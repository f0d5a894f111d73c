/*
 * Drives the app through a phone and a fresh test server, one AppSession per test, and checks
 * sign-in, sign-up, enrolment and account actions by the screen text that each command leaves. The
 * sign-up helpers build the form in steps and must run in this order, because each one expects the
 * screen the previous one left. SignUpPage opens the form and asks for a code. Verify reads the
 * texted code back from the phone and enters it. Fill types the passwords, the names and the role.
 * Each test then adds the fields its own path needs and asserts on the screen after the deciding
 * tap.
 */
using System.Text.RegularExpressions;
using ZalbeRio.Services;

namespace ZalbeRio.Tests
{
    /// <summary>Sign-in, sign-up, enrolment and account jobs (J01-J09).</summary>
    public class AccountTests
    {
        /// <summary>From the home page's Sign Up: email, phone verified with the texted code.</summary>
        private static AppSession SignUpPage(string email)
        {
            // The first two commands leave the screen the new session starts on, so that Sign Up
            // can be tapped. The phone number is typed with spaces, and a test expects the text
            // message to go to the same number without them.
            var s = new AppSession();
            s.Run("tap Cancel", "answer OK", "tap Sign Up", $"type Email \"{email}\"", "type Phone Number \"+1 555 123 4567\"", "tap Send Code", "answer OK");
            return s;
        }

        private static string Verify(AppSession s)
        {
            // The code is taken from the phone's text messages with a regex, so this works for
            // whatever code is sent. If no message matches, the group's value is an empty string
            // and that is what gets typed.
            var code = Regex.Match(s.Run("sms"), @"code is: (\d+)").Groups[1].Value;
            return s.Run($"type Enter Code \"{code}\"", "tap Verify", "answer OK");
        }

        /// <summary>
        /// Types a one-character password first and answers the alert it raises, then types the
        /// real password. The confirmation defaults to that same password, and a different value
        /// lets a test reach the mismatch message.
        /// </summary>
        private static string Fill(AppSession s, string role, string confirm = AppSession.Password)
        {
            return s.Run("type Password \"x\"", "answer OK", $"type Password \"{AppSession.Password}\"", $"type Confirm Password \"{confirm}\"",
                "type Given Name \"Cedar\"", "type Last Name \"Grove\"", $"pick Select Role {role}");
        }

        [Fact]
        public void J01_SignInShowsTheRoleMenuAndARestartSignsInSilently()
        {
            // After sign-in the menu lists Order Search. Then "back" followed by "resume" must
            // return to the dashboard's Filled Orders without typing the credentials again, and
            // the phone must record no crash.
            using var s = new AppSession();
            s.SignIn("customer@example.com");
            Assert.Contains("Order Search", s.Run("menu"));
            Assert.Contains("Filled Orders", s.Run("back", "resume"));
            Assert.Empty(s.Phone.Crashes);
        }

        [Fact]
        public void J01_ForgotPasswordEndsSignedOut()
        {
            using var s = new AppSession();
            // After Forgot password, a different password is typed, and the following Sign in tap
            // must end on the could-not-log-in message.
            s.Run("tap Forgot password", "type Email \"employee@example.com\"", "type Password \"Password2!\"");
            Assert.Contains("Could not log in with current user.", s.Run("tap Sign in"));
        }

        [Fact]
        public void J02_CustomerSignUpThenSignIn()
        {
            using var s = SignUpPage("cedar@example.com");
            Verify(s);
            Fill(s, "Customer");
            // Customer number 1003 leads to the thank-you message, and the new login then reaches
            // the customer dashboard.
            Assert.Contains("Thank you for signing up to be a customer.", s.Run("type Customer Number \"1003\"", "tap Create"));
            s.Run("answer OK");
            Assert.Contains("Filled Orders", s.SignIn("cedar@example.com"));
        }

        [Fact]
        public void J02_SignUpChecksGiveTheCodesMessages()
        {
            // The email has no dot after the @, so Create reports the invalid email. Once the
            // email is fixed, the mismatched confirmation that Fill typed is reported next, which
            // shows the email is checked before the passwords.
            using var s = SignUpPage("cedar@example");
            Assert.Contains("to +15551234567:", s.Run("sms"));
            // A wrong code must fail before the real code is read and entered.
            Assert.Contains("Verification Failed.", s.Run("type Enter Code \"000000\"", "tap Verify"));
            s.Run("answer OK");
            Verify(s);
            Fill(s, "Customer", "Password2!");
            Assert.Contains("The specified email is not a valid email.", s.Run("type Customer Number \"1003\"", "tap Create"));
            Assert.Contains("Passwords don't match!", s.Run("answer OK", "type Email \"cedar@example.com\"", "tap Create"));
        }

        [Fact]
        public void J02_NoOnboardingWhenTheLoginWasNotCreated()
        {
            using var s = SignUpPage("newuser@example.com");
            Verify(s);
            Fill(s, "Customer");
            // With customer number 1002 no login is created: the error alert shows, no thank-you
            // appears, and Create is still disabled while the alert is up.
            var screen = s.Run("type Customer Number \"1002\"", "tap Create");
            Assert.Contains("Button \"Create\" [disabled]", screen);
            Assert.DoesNotContain("Thank you", screen);
            Assert.Contains("ALERT \"An unexpected error occurred.\"", screen);

            // The form comes back for another try; a customer number that is no number gets the same.
            Assert.Contains("Button \"Create\"\n", s.Run("answer OK"));
            Assert.Contains("ALERT \"An unexpected error occurred.\"", s.Run("type Customer Number \"10x2\"", "tap Create"));
            screen = s.Run("answer OK");
            // The newline right after the button text shows that no [disabled] marker follows, so
            // the form can be used again. No ActivityIndicator may be left on the screen either.
            Assert.Contains("Button \"Create\"\n", screen);
            Assert.DoesNotContain("ActivityIndicator", screen);
        }

        [Fact]
        public void J03_EmployeeSignUpRefusesAKnownEmailThenApplies()
        {
            using var s = SignUpPage("employee@example.com");
            Verify(s);
            Fill(s, "Employee");
            // The first email already has an account, so Create is refused. Changing only the
            // email on the same filled form lets the application through, and signing in with the
            // new email shows the pending message.
            s.Run("pick Which state RenreFen Dallas", "pick What location? Dallas Downtown");
            Assert.Contains("Account Already Created.", s.Run("tap Create"));
            Assert.Contains("Thank you for signing up to be a Renrefen!", s.Run("answer OK", "type Email \"olive+jobs@example.com\"", "tap Create"));
            s.Run("answer OK");
            Assert.Contains("Your account is pending.", s.SignIn("olive+jobs@example.com"));
        }

        [Fact]
        public void J03_ApplyNowThenContinue()
        {
            using var s = new AppSession();
            s.SignIn("newuser@example.com");
            s.Run("tap Apply Now", "pick Which location RenreFen Dallas", "pick Cost Center Dallas Downtown", "type Street \"500 Akard St\"",
                "type City \"Dallas\"", "pick State TX", "type ZIP Code \"75201\"", "type Phone \"+1 214 555 0204\"");
            // Submit must offer Continue, which then leads on to Documents.
            Assert.Contains("Continue", s.Run("tap Submit"));
            Assert.Contains("Documents", s.Run("tap Continue"));
        }

        [Fact]
        public void J04_EnrolEmployeeNumber()
        {
            using var s = new AppSession();
            s.SignIn("newuser@example.com");
            // Employee number 999 is refused. After the alert, 100234 enrols, and Login opens the
            // employee's Available Jobs.
            Assert.Contains("Unable To Enroll", s.Run("tap Verify Employee No.", "type Employee Number \"999\"", "tap Verify"));
            s.Run("answer OK", "type Employee Number \"100234\"", "tap Verify");
            Assert.Contains("Available Jobs", s.Run("tap Login"));
        }

        [Fact]
        public void J05_EnrolCustomerNumber()
        {
            using var s = new AppSession();
            s.SignIn("newuser@example.com");
            // Customer number 1002, which creates no login in the sign-up test, enrols here for a
            // user who is already signed in.
            s.Run("tap Verify Customer No.", "type Customer Number \"1002\"", "tap Verify");
            Assert.Contains("Filled Orders", s.Run("tap Login"));
        }

        [Fact]
        public void J06_J07_CallTheFranchiseAndEmailHr()
        {
            using var s = new AppSession();
            s.SignIn("employee@example.com");
            // The "[phone opens]" lines record the tel: and mailto: addresses the app hands to the
            // phone.
            Assert.Contains("[phone opens] tel:12145550100", s.Run("tap Call RenreFen"));
            Assert.Contains("[phone opens] mailto:hr@office.example", s.Run("menu", "tap EMAIL HR"));
        }

        [Fact]
        public void J08_LogOutFromTheMenuAndFromUserTypeSelection()
        {
            using var s = new AppSession();
            s.SignIn("employee@example.com");
            Assert.Contains("Button \"Sign In\"", s.Run("menu", "tap Log Out"));
            // Besides the screen, the identity service's employee must be cleared on log out. The
            // cast reaches that member on the concrete IdentityService.
            Assert.Null(((IdentityService)App.Current.Services.IdentityService).EmployeeSelf);
            s.Run("tap Sign In");
            s.SignIn("newuser@example.com");
            // The second log-out path is the Logout button on the screen a signed-in new user
            // sees.
            Assert.Contains("Button \"Sign In\"", s.Run("tap Logout"));
        }

        [Fact]
        public void J09_DeleteAccountNoStaysYesDisables()
        {
            using var s = new AppSession();
            s.SignIn("employee@example.com");
            // Answering No keeps the session, and the menu still leads back to the employee home
            // with Punch In. Answering Yes signs out, and after that the same email can no longer
            // sign in.
            Assert.Contains("Punch In", s.Run("menu", "tap Delete Account", "answer No", "menu"));
            Assert.Contains("Button \"Sign In\"", s.Run("menu", "tap Delete Account", "answer Yes"));
            s.Run("tap Sign In");
            Assert.Contains("Could not log in with current user.", s.SignIn("employee@example.com"));
        }
    }
}
