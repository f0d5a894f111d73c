/*
 * Checks how the app starts with nobody signed in: the sign-in page comes first, Cancel leads
 * through an alert to the home page, and a locale tag with a script subtag gives the same first
 * page without a crash.
 */
namespace ZalbeRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheSignInPageAndCancelLeadsHome()
        {
            using var session = new AppSession();
            Assert.Contains("title bar: Sign in", session.Screen);

            var screen = session.Run("tap Cancel");
            Assert.Contains("Could not log in with current user.", screen);

            screen = session.Run("answer OK");
            Assert.Contains("Button \"Sign Up\"", screen);
            Assert.Contains("Button \"Sign In\"", screen);
            Assert.Empty(session.Phone.Crashes);
        }

        [Fact]
        public void AppStartsInALocaleWithAScript()
        {
            // The default locale is kept and restored in finally, so later tests run in the usual
            // locale.
            var locale = Java.Util.Locale.Default;
            Java.Util.Locale.Default = Java.Util.Locale.ForLanguageTag("zh-Hans-CN");
            try
            {
                using var session = new AppSession();
                Assert.Contains("title bar: Sign in", session.Screen);
                Assert.Empty(session.Phone.Crashes);
            }
            finally
            {
                Java.Util.Locale.Default = locale;
            }
        }
    }
}
