/*
 * Builds the page's controls in code: a scrolling stack with heading, job list and empty-state
 * label, plus a centered busy indicator, all bound to NextJobList, HasNextJobList and IsBusy.
 */
using System.Linq;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalbeRio.Converters;
using ZalbeRio.Models;
using ZalbeRio.Styles;
using ZalbeRio.ViewModels;
using ZalbeRio.Views;

namespace ZalbeRio.Pages
{
    public partial class UpCommmingJobSearchPage : UpCommmingJobSearchPageXaml
    {
        private AutoHeightListView ArbeitsEinträgeList;

        /// <summary>
        /// Builds each row through the page's own LoadDataTemplate.
        /// </summary>
        private sealed class JobTemplateLoader
        {
            internal object[] parentValues;
            internal UpCommmingJobSearchPage root;

            /// <summary>
            /// Rows come from the page's LoadDataTemplate, so root must be assigned before the list
            /// builds its first row.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private void InitializeComponent()
        {
            var boolInverter = new InverseBooleanConverter();
            var isNotTodayToBoolConverter = new ValueConverterGroup();
            isNotTodayToBoolConverter.Add(new TodayToBoolConverter());
            isNotTodayToBoolConverter.Add(new InverseBooleanConverter());

            var resources = new ResourceDictionary();
            resources.MergedWith = typeof(ApplicationStyles);
            resources.Add("boolInverter", boolInverter);
            resources.Add("boolToLabelOpactityConverter", new BoolToLabelOpacityConverter());
            resources.Add("todayToBoolConverter", new TodayToBoolConverter());
            resources.Add("stringToBoolConverter", new StringToBoolConverter());
            resources.Add("StringIntToBoolConverter", new StringIntToBoolConverter());
            resources.Add("isNotTodayToBoolConverter", isNotTodayToBoolConverter);
            Resources = resources;

            Title = "UpComing Driver Trips";

            var lineColor = Color.FromHex("#0F8D44");

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrollView = new ScrollView
            {
                Style = (Style)Resources["Content"]
            };
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            contentStack.Children.Add(new BoxView { Color = lineColor, HeightRequest = 1 });

            contentStack.Children.Add(new Label
            {
                Style = (Style)Resources["Subheading"],
                Text = "Upcoming Driver Trips",
                VerticalOptions = LayoutOptions.Center
            });

            contentStack.Children.Add(new BoxView { Color = lineColor, HeightRequest = 1 });

            ArbeitsEinträgeList = new AutoHeightListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorColor = lineColor,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ArbeitsEinträgeList.SetBinding(ListView.ItemsSourceProperty, "NextJobList");
            ArbeitsEinträgeList.SetBinding(VisualElement.IsVisibleProperty, "HasNextJobList");
            ArbeitsEinträgeList.SetBinding(VisualElement.IsEnabledProperty, "IsBusy", converter: boolInverter);

            var jobTemplateLoader = new JobTemplateLoader();
            var jobTemplate = new DataTemplate(jobTemplateLoader.LoadDataTemplate);
            jobTemplateLoader.parentValues = new object[] { jobTemplate, ArbeitsEinträgeList, contentStack, scrollView, rootLayout, this };
            jobTemplateLoader.root = this;
            ArbeitsEinträgeList.ItemTemplate = jobTemplate;

            contentStack.Children.Add(ArbeitsEinträgeList);

            var noJobsLabel = new Label
            {
                Text = "No Upcoming Jobs",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noJobsLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNextJobList", converter: boolInverter);
            contentStack.Children.Add(noJobsLabel);

            contentStack.Children.Add(new BoxView { Color = lineColor, HeightRequest = 1 });

            scrollView.Content = contentStack;
            rootLayout.Children.Add(scrollView);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            AbsoluteLayout.SetLayoutFlags(busyIndicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(busyIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            rootLayout.Children.Add(busyIndicator);

            Content = rootLayout;
        }
    }
}
