/*
 * Code-behind for a compiled XAML resource dictionary that loads its markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationStyles : ResourceDictionary
    {
        public ApplicationStyles()
        {
            // Fills this dictionary from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
