/*
 * Subclasses the Xamarin.Forms Picker and adds no members, so it behaves exactly like Picker.
 */
using Xamarin.Forms;

namespace ZalbeRio.Models
{
    public class CustomPicker : Picker
    {
    }
}
