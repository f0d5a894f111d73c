/*
 * Builds the job order view in code: a map above a scrolling worker section or driver section,
 * chosen by HasDriverApp.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ZalbeRio.Models;

using ZalbeRio.Services;
using ZalbeRio.ViewModels;
using ZalbeRio.Converters;
using ZalbeRio.Styles;


namespace ZalbeRio.Views
{
   public  partial class JobOrderDetailsPortraitView : ContentView
    {
        private Map CustomerMap;
        /// <summary>
        /// Also handed to CombineItemTemplateLoader through parentValues.
        /// </summary>
        private ListView ArbeitsEinträgeList;

        /// <summary>
        /// Both driver-note labels share one cell, and JobOrder.IsReturn shows one of them.
        /// </summary>
        private void InitializeComponent()
        {
            var todayToBoolConverter = new TodayToBoolConverter();
            var stringToBoolConverter = new StringToBoolConverter();
            var boolInverter = new InverseBooleanConverter();
            var isNotTodayToBoolConverter = new ValueConverterGroup();
            isNotTodayToBoolConverter.Add(new TodayToBoolConverter());
            isNotTodayToBoolConverter.Add(new InverseBooleanConverter());

            Resources = new ResourceDictionary();
            Resources.MergedWith = typeof(ApplicationStyles);
            Resources.Add("todayToBoolConverter", todayToBoolConverter);
            Resources.Add("stringToBoolConverter", stringToBoolConverter);
            Resources.Add("boolInverter", boolInverter);
            Resources.Add("isNotTodayToBoolConverter", isNotTodayToBoolConverter);

            var accentColor = Color.FromHex("#0F8D44");
            var captionColor = Color.FromHex("#9E9E9E");
            var mediumFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            Label CaptionLabel(string text)
            {
                return new Label { Text = text, TextColor = captionColor };
            }

            Label ValueLabel(string path)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path));
                return label;
            }

            Label HeaderLabel()
            {
                return new Label { FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            }

            Label NeededOnLabel()
            {
                var label = HeaderLabel();
                label.SetBinding(Label.TextProperty, new Binding("JobOrder.NeededOn", stringFormat: "{0:MMM d, yyyy}"));
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding("JobOrder.NeededOn", converter: isNotTodayToBoolConverter));
                return label;
            }

            void BindVisibility(View view, string path, IValueConverter converter)
            {
                view.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: converter));
            }

            BoxView Separator()
            {
                return new BoxView { Color = accentColor, HeightRequest = 1 };
            }

            Image StatusIcon(string file, string path)
            {
                var image = new Image { Source = file, HorizontalOptions = LayoutOptions.StartAndExpand };
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding(path));
                return image;
            }

            Grid DetailGrid()
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                for (int i = 0; i < 5; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                return grid;
            }

            void Place(Grid grid, View view, int row, int column)
            {
                Grid.SetRow(view, row);
                Grid.SetColumn(view, column);
                grid.Children.Add(view);
            }

            var rootLayout = new StackLayout();

            CustomerMap = new Map { MinimumHeightRequest = 200, HeightRequest = 200 };
            CustomerMap.SetBinding(Map.IsShowingUserProperty, new Binding("HasLocationPermission"));
            rootLayout.Children.Add(CustomerMap);

            var scrollView = new ScrollView();
            var contentLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(15) };

            // Worker view
            var workerLayout = new StackLayout();
            BindVisibility(workerLayout, "HasDriverApp", boolInverter);

            workerLayout.Children.Add(NeededOnLabel());

            var todayLabel = HeaderLabel();
            todayLabel.Text = "Today";
            BindVisibility(todayLabel, "JobOrder.NeededOn", todayToBoolConverter);
            workerLayout.Children.Add(todayLabel);

            workerLayout.Children.Add(Separator());

            var scheduleGrid = DetailGrid();
            Place(scheduleGrid, CaptionLabel("Schedule"), 0, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.ScheduledShift"), 0, 1);
            Place(scheduleGrid, CaptionLabel("Actual"), 1, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.Shift"), 1, 1);
            Place(scheduleGrid, CaptionLabel("Break"), 2, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.BreakString"), 2, 1);
            Place(scheduleGrid, CaptionLabel("Position"), 3, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.Position"), 3, 1);
            Place(scheduleGrid, CaptionLabel("Trip To"), 4, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.VehicleTo"), 4, 1);
            Place(scheduleGrid, CaptionLabel("Trip From"), 5, 0);
            Place(scheduleGrid, ValueLabel("JobOrder.VehicleFrom"), 5, 1);

            var requirementsCaption = CaptionLabel("Special Requirements");
            requirementsCaption.LineBreakMode = LineBreakMode.WordWrap;
            BindVisibility(requirementsCaption, "JobOrder.EmployeeNotes", stringToBoolConverter);
            Place(scheduleGrid, requirementsCaption, 6, 0);

            var requirementsLabel = ValueLabel("JobOrder.EmployeeNotes");
            BindVisibility(requirementsLabel, "JobOrder.EmployeeNotes", stringToBoolConverter);
            Place(scheduleGrid, requirementsLabel, 6, 1);

            workerLayout.Children.Add(scheduleGrid);

            workerLayout.Children.Add(StatusIcon("check_700green_24dp.png", "JobOrder.ShowConfirmed"));
            workerLayout.Children.Add(StatusIcon("money_circle_700green_24dp.png", "JobOrder.Billed"));
            workerLayout.Children.Add(StatusIcon("x_500red_24dp.png", "JobOrder.IsVoid"));
            workerLayout.Children.Add(StatusIcon("timer_500red_24dp.png", "JobOrder.ShowUnconfirmed"));

            workerLayout.Children.Add(Separator());

            var customerNameLabel = HeaderLabel();
            customerNameLabel.SetBinding(Label.TextProperty, new Binding("JobOrder.CustomerName"));
            workerLayout.Children.Add(customerNameLabel);

            var address1Label = ValueLabel("JobOrder.CustomerAddress1");
            BindVisibility(address1Label, "JobOrder.CustomerAddress1", stringToBoolConverter);
            workerLayout.Children.Add(address1Label);

            var address2Label = ValueLabel("JobOrder.CustomerAddress2");
            BindVisibility(address2Label, "JobOrder.CustomerAddress2", stringToBoolConverter);
            workerLayout.Children.Add(address2Label);

            var cityStateZipLabel = ValueLabel("JobOrder.CityStateZip");
            BindVisibility(cityStateZipLabel, "JobOrder.CityStateZip", stringToBoolConverter);
            workerLayout.Children.Add(cityStateZipLabel);

            contentLayout.Children.Add(workerLayout);

            // Driver view
            var driverLayout = new StackLayout();
            driverLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasDriverApp"));

            driverLayout.Children.Add(NeededOnLabel());

            var tripDetailLabel = HeaderLabel();
            tripDetailLabel.Text = "Trip Detail";
            BindVisibility(tripDetailLabel, "JobOrder.NeededOn", todayToBoolConverter);
            driverLayout.Children.Add(tripDetailLabel);

            driverLayout.Children.Add(Separator());

            var tripGrid = DetailGrid();

            var noteCaption = CaptionLabel("Note");
            noteCaption.FontAttributes = FontAttributes.Bold;
            Place(tripGrid, noteCaption, 0, 0);

            var notesFromLabel = ValueLabel("JobOrder.DriverNotesFrom");
            notesFromLabel.TextColor = Color.Red;
            notesFromLabel.FontAttributes = FontAttributes.Bold;
            notesFromLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("JobOrder.IsReturn"));
            Place(tripGrid, notesFromLabel, 0, 1);

            var notesToLabel = ValueLabel("JobOrder.DriverNotesTo");
            notesToLabel.TextColor = Color.Red;
            notesToLabel.FontAttributes = FontAttributes.Bold;
            BindVisibility(notesToLabel, "JobOrder.IsReturn", boolInverter);
            Place(tripGrid, notesToLabel, 0, 1);

            Place(tripGrid, CaptionLabel("Employee"), 1, 0);
            Place(tripGrid, ValueLabel("JobOrder.EmployeeName"), 1, 1);

            Place(tripGrid, CaptionLabel("PickUp Address"), 2, 0);
            var employeeAddressLabel = ValueLabel("JobOrder.EmployeeAddress");
            BindVisibility(employeeAddressLabel, "JobOrder.EmployeeAddress", stringToBoolConverter);
            Place(tripGrid, employeeAddressLabel, 2, 1);

            var employeeCityStateZipLabel = ValueLabel("JobOrder.ECityStateZip");
            BindVisibility(employeeCityStateZipLabel, "JobOrder.IsPickorReturn", boolInverter);
            Place(tripGrid, employeeCityStateZipLabel, 3, 1);

            Place(tripGrid, CaptionLabel("Shift"), 4, 0);
            Place(tripGrid, ValueLabel("JobOrder.Shift"), 4, 1);
            Place(tripGrid, CaptionLabel("Position"), 5, 0);
            Place(tripGrid, ValueLabel("JobOrder.Position"), 5, 1);
            Place(tripGrid, CaptionLabel("Customer"), 6, 0);
            Place(tripGrid, ValueLabel("JobOrder.CustomerName"), 6, 1);

            Place(tripGrid, CaptionLabel("Customer Address"), 7, 0);
            var customerAddressLabel = ValueLabel("JobOrder.CustomerAddress1");
            BindVisibility(customerAddressLabel, "JobOrder.CustomerAddress1", stringToBoolConverter);
            Place(tripGrid, customerAddressLabel, 7, 1);

            Place(tripGrid, CaptionLabel("Customer Zip"), 8, 0);
            var customerZipLabel = ValueLabel("JobOrder.CityStateZip");
            BindVisibility(customerZipLabel, "JobOrder.CityStateZip", stringToBoolConverter);
            Place(tripGrid, customerZipLabel, 8, 1);

            var dropoffCaption = CaptionLabel("Drop-Off Address");
            BindVisibility(dropoffCaption, "JobOrder.DropoffAddress", stringToBoolConverter);
            Place(tripGrid, dropoffCaption, 9, 0);

            var dropoffLabel = ValueLabel("JobOrder.DropoffAddress");
            BindVisibility(dropoffLabel, "JobOrder.DropoffAddress", stringToBoolConverter);
            Place(tripGrid, dropoffLabel, 9, 1);

            driverLayout.Children.Add(tripGrid);

            var directionsLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            var pickupButton = new Button { Text = "Pickup Direction", CommandParameter = "1", VerticalOptions = LayoutOptions.Center };
            pickupButton.Clicked += getDirections;
            directionsLayout.Children.Add(pickupButton);

            var dropoffButton = new Button { Text = "DropOff Direction", CommandParameter = "2", VerticalOptions = LayoutOptions.Center };
            dropoffButton.Clicked += getDirections;
            directionsLayout.Children.Add(dropoffButton);

            driverLayout.Children.Add(directionsLayout);

            var combineLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            combineLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("JobOrder.IsCombineOrder"));

            ArbeitsEinträgeList = new ListView { HasUnevenRows = true, IsPullToRefreshEnabled = true, SeparatorColor = accentColor };
            ArbeitsEinträgeList.SetBinding(ListView.ItemsSourceProperty, new Binding("JobOrder.CombineItemList"));

            var templateLoader = new CombineItemTemplateLoader();
            var combineItemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { combineItemTemplate, ArbeitsEinträgeList, combineLayout, driverLayout, contentLayout, scrollView, rootLayout, this };
            templateLoader.root = this;
            ArbeitsEinträgeList.ItemTemplate = combineItemTemplate;

            combineLayout.Children.Add(ArbeitsEinträgeList);
            driverLayout.Children.Add(combineLayout);

            contentLayout.Children.Add(driverLayout);

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);
            Content = rootLayout;
        }
    }
}
