/*
 * Starts a phone call to the franchise number: it records an analytics event, strips the stored
 * number to digits and opens a tel: URI through the platform launcher.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using ZalbeRio.Statics;
using Xamarin.Essentials;

namespace ZalbeRio
{
    public static class PhoneUtils
    {
        public static Task CallRenreFen()
        {
            Analytics.TrackEvent("Pressed Call Renrefen");

            var phoneNumber = RemoveNonNumericCharacters(FranchiseContact.FranchiseNumber);

            return Launcher.OpenAsync(new Uri($"tel:{phoneNumber}"));
        }

        /// <summary>
        /// Keeps only digit characters, e.g. "+1 (800) 555-0100" becomes "18005550100". A null
        /// input throws inside the foreach, and the catch returns an empty string.
        /// </summary>
        private static string RemoveNonNumericCharacters(string input)
        {
            try
            {
                string output = "";
                foreach (char item in input)
                {
                    if (char.IsDigit(item))
                        output += item;
                }
                return output;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("An error occurred: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
