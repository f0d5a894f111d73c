/*
 * Shows the splash theme as the launcher screen and starts MainActivity once resumed. NoHistory
 * drops the splash from the back stack after it is left.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;

namespace ZalbeRio.Droid
{
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            var intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}
