using Xamarin.Forms;

namespace ZalbeRio.Views
{
    /// <summary>
    /// A toolbar item with a bindable IsVisible: hiding it takes it off its page's toolbar,
    /// showing it puts it back.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true,
                propertyChanged: (bindable, oldValue, newValue) => ((BindableToolbarItem)bindable).UpdateToolbar());

        private Page page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent is Page parentPage)
            {
                page = parentPage;
            }
        }

        private void UpdateToolbar()
        {
            if (page == null)
            {
                return;
            }

            // Posted, because the change may come while the page walks its toolbar items (handing
            // on its binding context).
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!IsVisible)
                {
                    var context = BindingContext;
                    page.ToolbarItems.Remove(this);
                    BindingContext = context;
                }
                else if (!page.ToolbarItems.Contains(this))
                {
                    page.ToolbarItems.Add(this);
                }
            });
        }
    }
}
