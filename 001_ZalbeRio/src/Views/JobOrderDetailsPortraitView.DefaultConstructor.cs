using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Plugin.Permissions;

namespace ZalbeRio.Views
{
    public partial class JobOrderDetailsPortraitView : ContentView
    {
        public JobOrderDetailsPortraitView()
        {
            // Builds the layout (JobOrderDetailsPortraitView.Layout.cs); named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
