/*
 * Event handlers for the document form's entries, pickers and buttons. The focus-loss handlers ask
 * the view model to validate a field; it returns a message string, and any non-empty message is
 * shown in an alert, while null or empty means nothing is shown. The text-changed handlers filter
 * or reformat an entry's text and write the result back into the same entry. The picker handlers
 * enable the camera buttons and show or hide the second ID picker depending on which ID type was
 * chosen.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;


using Microsoft.Identity.Client;

using Microsoft.AppCenter.Analytics;

using Nito.AsyncEx;
using ZalbeRio.ViewModels;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;

namespace ZalbeRio.Pages
{
    public partial class DocumentPage : DocumentPageXaml
    {
        private void SSNUnFocused(object sender, FocusEventArgs e)
        {
            // Only whether the result is empty matters here. Any non-empty result produces the
            // same fixed SSN message, not the returned text.
            string ssnValidationResult = viewModel.SSNUnFocusedCommand();
            if (!String.IsNullOrEmpty(ssnValidationResult))
            {
                DisplayAlert("Information", "SSN should be 9 digits.", "OK");
            }
        }

        private void DateOfBirthUnFocussed(object sender, FocusEventArgs e)
        {
            string dobUnfocus =viewModel.DateOfBirthUnFocussed();
            if (!String.IsNullOrEmpty(dobUnfocus))
            {
                DisplayAlert("Information", dobUnfocus, "OK");
            }
        }

        private void ExpirationDateUnFocussed(object sender, FocusEventArgs e)
        {
            string edUnfocus = viewModel.ExpirationDateUnFocussed();
            if (!String.IsNullOrEmpty(edUnfocus))
            {
                DisplayAlert("Information", edUnfocus, "OK");
            }
        }

        private void OnDOBTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = entry.Text;

            // Any slashes the user typed are stripped with the other non-digits and then
            // re-inserted. Reformatting an already formatted value therefore gives the same
            // result, for example "12/34/5" becomes "12345" and then "12/34/5" again.
            if (text.Length > 0)
            {
                // Remove non-numeric characters
                text = new string(text.Where(char.IsDigit).ToArray());

                if (text.Length > 4)
                {
                    // This builds MM/DD/YYYY from the digits. For example, "1234567890" becomes
                    // "12/34/5678": the Math.Min cap keeps at most four year digits, so anything
                    // past eight digits is dropped.
                    text = text.Substring(0, 2) + "/" + text.Substring(2, 2) + "/" + text.Substring(4, Math.Min(4, text.Length - 4));
                }
                else if (text.Length > 2)
                {
                    // Three or four digits get only the first slash, for example "123" becomes
                    // "12/3". One or two digits are left without a slash.
                    text = text.Substring(0, 2) + "/" + text.Substring(2);
                }
            }


            entry.Text = text;
        }

        private void OnUNSCITextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = entry.Text;

            // Remove invalid characters
            text = new string(text.Where(char.IsLetterOrDigit).ToArray());

            // Limit the length to 13 characters
            if (text.Length > 13)
            {
                // Letters and digits are kept, and the length is capped at 13, so a 14-character
                // paste loses its last character.
                text = text.Substring(0, 13);
            }

            entry.Text = text;
        }

        private void OnUNSCITextChangedI9(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = entry.Text;

            // Remove invalid characters
            text = new string(text.Where(char.IsLetterOrDigit).ToArray());

            // Limit the length to 25 characters
            if (text.Length > 25)
            {
                // This follows the same rule as the 13-character handler, but the cap is 25
                // characters.
                text = text.Substring(0, 25);
            }

            entry.Text = text;
        }

        private void PercentAmountTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (entry != null)
            {
                // Whole numbers are clamped to the 0–100 range, so "150" becomes "100" and "-5"
                // becomes "0". Text that does not parse as an int is cleared entirely, including
                // "", "-", "12.5" and values beyond int's range.
                if (int.TryParse(entry.Text, out int number))
                {
                    if (number < 0)
                    {
                        entry.Text = "0";
                    }
                    else if (number > 100)
                    {
                        entry.Text = "100";
                    }
                }
                else
                {
                    entry.Text = "";
                }
            }
        }

        private void AmountTypehandler(object sender, EventArgs e)
        {
            // These handlers only reveal the amount-type controls. Nothing in this class hides
            // them again.
            A1AmountType.IsVisible = true;
        }

        private void AmountTypehandler2(object sender, EventArgs e)
        {
            A2AmountType.IsVisible = true;
        }


        private void MaritalDateUnFocussed(object sender, FocusEventArgs e)
        {
            string mdUnfocus = viewModel.MaritalDateUnFocussed();
            if (!string.IsNullOrEmpty(mdUnfocus))
            {
                DisplayAlert("Information", mdUnfocus, "OK");
            }
        }
        private void UNICUnFocussed(object sender, FocusEventArgs e)
        {
            string message = viewModel.UNICUnFocussed();
            if (!string.IsNullOrEmpty(message))
            {
                DisplayAlert("Information", message, "OK");
            }
        }
        private void UNICUnFocussedLaw(object sender, FocusEventArgs e)
        {
            string message = viewModel.UNICUnFocussedLaw();
            if (!string.IsNullOrEmpty(message))
            {
                DisplayAlert("Information", message, "OK");
            }
        }
        private void IdSelectionChanged(object sender, EventArgs e)
        {
            CameraButton.BackgroundColor = Color.Green;
            CameraButton.IsEnabled = true;
            // This is an exact, case-sensitive string match. These two ID types hide the second
            // picker and its camera button, and every other value, including null, shows them.
            if (viewModel.Id1_Selected == "Perm. Resident Card" || viewModel.Id1_Selected == "Passport")
            {
                IDPICKER2.IsVisible = false;
                CameraButton2.IsVisible = false;
            }
            else
            {
                IDPICKER2.IsVisible = true;
                CameraButton2.IsVisible = true;
            }
        }

        private void IdSelectionChanged2(object sender, EventArgs e)
        {
            CameraButton2.BackgroundColor = Color.Green;
            CameraButton2.IsEnabled = true;
        }



        private void TogglePasswordVisibility(object sender, EventArgs e)
        {
            viewModel.TogglePasswordVisibility();
        }
    }
}
