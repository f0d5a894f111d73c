using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    public class WebViewPage : ContentPage
    {
        private bool isPasswordResetCompleted = false;

        public WebViewPage(string url)
        {
            // Initialize a WebView and set the URL
            WebView webView = new WebView
            {
                Source = new UrlWebViewSource
                {
                    Url = url
                },
            };

            // Event for catching the navigation
            webView.Navigating += WebView_Navigating;

            // Add the WebView to the page
            Content = webView;
        }

        /// <summary>
        /// async void because it is an event handler, so exceptions after an await are not seen by
        /// the caller.
        /// </summary>
        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // A redirect carrying a code means the reset flow finished. The flag stops a second
            // alert and pop if the redirect fires again.
            if (e.Url.Contains("//jwt.ms/?code=") && !isPasswordResetCompleted)
            {
                //Canceling event to enable showing alert
                e.Cancel = true;

                // A code URL that also reports access_denied is cancelled but leaves the page
                // open.
                if (!e.Url.Contains("error=access_denied"))
                {
                    // Set before awaiting the alert so navigations raised meanwhile are ignored.
                    isPasswordResetCompleted = true;
                    //Showing alert that the password reset has succeed
                    await DisplayAlert("Password successfully changed!", "Please login.", "OK");

                    //Returning to Login View
                    await Navigation.PopAsync();
                }
            }
            else if (e.Url.Contains("//jwt.ms/?error=access_denied&error_description=AADB2C90091%3a+The+user+has+cancelled+") && !isPasswordResetCompleted)
            {
                // The user cancelled the reset, so go back without an alert. This navigation is
                // not cancelled.
                await Navigation.PopAsync();
            }
        }
    }
}
