/*
 * Gives a ContentPage a typed view model. The setter-only BindingContext hides the base property,
 * stores the value and raises a change notification. ViewModel casts the stored context back,
 * yielding null for any other type.
 */
using ZalbeRio.ViewModels;
using Xamarin.Forms;


namespace ZalbeRio.Pages.Base
{
    public abstract class ModelBoundContentPage<TViewModel> : ContentPage where TViewModel : BaseViewModel
    {
        protected TViewModel ViewModel => base.BindingContext as TViewModel;
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public new TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;
                OnPropertyChanged();
            }
        }
    }
}
