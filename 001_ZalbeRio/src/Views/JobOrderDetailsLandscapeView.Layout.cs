/*
 * Builds the landscape job order layout in code: the left column shows the employee or driver
 * panel, chosen by HasDriverApp, beside a map bound to HasLocationPermission.
 */
using Twilio.Clients;
using Twilio.Exceptions;
using Twilio.Rest.Api.V2010.Account;
using Twilio.TwiML;
using Twilio.TwiML.Voice;
using Twilio.Types;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZalbeRio.Models;
using Xamarin.Forms.Maps;
using ZalbeRio.Converters;
using ZalbeRio.Styles;

namespace ZalbeRio.Views
{
    public partial class JobOrderDetailsLandscapeView : ContentView
    {
        private Xamarin.Forms.Maps.Map CustomerMap;
        /// <summary>
        /// Lists JobOrder.CombineItemList; its item template loader is given this list and its
        /// enclosing views.
        /// </summary>
        private ListView ArbeitsEinträgeList;

        public JobOrderDetailsLandscapeView ()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var todayToBoolConverter = new TodayToBoolConverter();
            var stringToBoolConverter = new StringToBoolConverter();
            var boolInverter = new InverseBooleanConverter();
            var isNotTodayToBoolConverter = new ValueConverterGroup();
            isNotTodayToBoolConverter.Add(new TodayToBoolConverter());
            isNotTodayToBoolConverter.Add(new InverseBooleanConverter());

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedWith = typeof(ApplicationStyles);
            resources.Add("todayToBoolConverter", todayToBoolConverter);
            resources.Add("stringToBoolConverter", stringToBoolConverter);
            resources.Add("boolInverter", boolInverter);
            resources.Add("isNotTodayToBoolConverter", isNotTodayToBoolConverter);
            Resources = resources;

            var accentColor = Color.FromHex("#0F8D44");
            var captionColor = Color.FromHex("#9E9E9E");
            var mediumFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            Label CreateCaption(string text)
            {
                return new Label { Text = text, TextColor = captionColor };
            }

            Label CreateScheduleValue(string path)
            {
                var label = new Label { Margin = new Thickness(0, 0, 0, 8) };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            Label CreateGridLabel(int row, int column)
            {
                var label = new Label();
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                return label;
            }

            Label CreateGridCaption(int row, string text)
            {
                var label = CreateGridLabel(row, 0);
                label.Text = text;
                label.TextColor = captionColor;
                return label;
            }

            var rootGrid = new Grid { ColumnSpacing = 0 };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Employee view
            var employeeScrollView = new ScrollView();
            employeeScrollView.SetBinding(VisualElement.IsVisibleProperty, "HasDriverApp", converter: boolInverter);

            var employeeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15)
            };
            Grid.SetColumn(employeeLayout, 0);

            var neededOnLabel = new Label { FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            neededOnLabel.SetBinding(Label.TextProperty, "JobOrder.NeededOn", stringFormat: "{0:MMM d, yyyy}");
            neededOnLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.NeededOn", converter: isNotTodayToBoolConverter);
            employeeLayout.Children.Add(neededOnLabel);

            var todayLabel = new Label { Text = "Today", FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            todayLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.NeededOn", converter: todayToBoolConverter);
            employeeLayout.Children.Add(todayLabel);

            employeeLayout.Children.Add(new BoxView { Color = accentColor, HeightRequest = 1 });

            var scheduleLayout = new StackLayout { Spacing = 0 };
            scheduleLayout.Children.Add(CreateCaption("Schedule"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.ScheduledShift"));
            scheduleLayout.Children.Add(CreateCaption("Actual"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.Shift"));
            scheduleLayout.Children.Add(CreateCaption("Break"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.BreakString"));
            scheduleLayout.Children.Add(CreateCaption("Position"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.Position"));
            scheduleLayout.Children.Add(CreateCaption("Trip To"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.VehicleTo"));
            scheduleLayout.Children.Add(CreateCaption("Trip From"));
            scheduleLayout.Children.Add(CreateScheduleValue("JobOrder.VehicleFrom"));

            var specialRequirementsCaption = CreateGridLabel(4, 0);
            specialRequirementsCaption.Text = "Special Requirements";
            specialRequirementsCaption.TextColor = captionColor;
            specialRequirementsCaption.LineBreakMode = LineBreakMode.WordWrap;
            specialRequirementsCaption.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.EmployeeNotes", converter: stringToBoolConverter);
            scheduleLayout.Children.Add(specialRequirementsCaption);

            var employeeNotesLabel = CreateGridLabel(4, 1);
            employeeNotesLabel.SetBinding(Label.TextProperty, "JobOrder.EmployeeNotes");
            employeeNotesLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.EmployeeNotes", converter: stringToBoolConverter);
            scheduleLayout.Children.Add(employeeNotesLabel);

            employeeLayout.Children.Add(scheduleLayout);

            var confirmedImage = new Image { Source = "check_700green_24dp.png", HorizontalOptions = LayoutOptions.StartAndExpand };
            confirmedImage.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.ShowConfirmed");
            employeeLayout.Children.Add(confirmedImage);

            var billedImage = new Image { Source = "money_circle_700green_24dp.png", HorizontalOptions = LayoutOptions.StartAndExpand };
            billedImage.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.Billed");
            employeeLayout.Children.Add(billedImage);

            var voidImage = new Image { Source = "x_500red_24dp.png", HorizontalOptions = LayoutOptions.StartAndExpand };
            voidImage.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.IsVoid");
            employeeLayout.Children.Add(voidImage);

            var unconfirmedImage = new Image { Source = "timer_500red_24dp.png", HorizontalOptions = LayoutOptions.StartAndExpand };
            unconfirmedImage.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.ShowUnconfirmed");
            employeeLayout.Children.Add(unconfirmedImage);

            employeeLayout.Children.Add(new BoxView { Color = accentColor, HeightRequest = 1 });

            var customerNameLabel = new Label { FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            customerNameLabel.SetBinding(Label.TextProperty, "JobOrder.CustomerName");
            employeeLayout.Children.Add(customerNameLabel);

            var customerAddress1Label = new Label();
            customerAddress1Label.SetBinding(Label.TextProperty, "JobOrder.CustomerAddress1");
            customerAddress1Label.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.CustomerAddress1", converter: stringToBoolConverter);
            employeeLayout.Children.Add(customerAddress1Label);

            var customerAddress2Label = new Label();
            customerAddress2Label.SetBinding(Label.TextProperty, "JobOrder.CustomerAddress2");
            customerAddress2Label.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.CustomerAddress2", converter: stringToBoolConverter);
            employeeLayout.Children.Add(customerAddress2Label);

            var cityStateZipLabel = new Label();
            cityStateZipLabel.SetBinding(Label.TextProperty, "JobOrder.CityStateZip");
            cityStateZipLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.CityStateZip", converter: stringToBoolConverter);
            employeeLayout.Children.Add(cityStateZipLabel);

            employeeScrollView.Content = employeeLayout;
            rootGrid.Children.Add(employeeScrollView);

            // Driver view
            var driverScrollView = new ScrollView();
            driverScrollView.SetBinding(VisualElement.IsVisibleProperty, "HasDriverApp");

            var driverLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15)
            };
            Grid.SetColumn(driverLayout, 0);

            var tripNeededOnLabel = new Label { FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            tripNeededOnLabel.SetBinding(Label.TextProperty, "JobOrder.NeededOn", stringFormat: "{0:MMM d, yyyy}");
            tripNeededOnLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.NeededOn", converter: isNotTodayToBoolConverter);
            driverLayout.Children.Add(tripNeededOnLabel);

            var tripDetailLabel = new Label { Text = "Trip Detail", FontSize = mediumFontSize, FontAttributes = FontAttributes.Bold };
            tripDetailLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.NeededOn", converter: todayToBoolConverter);
            driverLayout.Children.Add(tripDetailLabel);

            driverLayout.Children.Add(new BoxView { Color = accentColor, HeightRequest = 1 });

            var tripGrid = new Grid();
            tripGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            tripGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            tripGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tripGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tripGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tripGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tripGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var noteCaption = CreateGridCaption(0, "Note");
            noteCaption.FontAttributes = FontAttributes.Bold;
            tripGrid.Children.Add(noteCaption);

            var driverNotesFromLabel = CreateGridLabel(0, 1);
            driverNotesFromLabel.TextColor = Color.Red;
            driverNotesFromLabel.FontAttributes = FontAttributes.Bold;
            driverNotesFromLabel.SetBinding(Label.TextProperty, "JobOrder.DriverNotesFrom");
            driverNotesFromLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.IsReturn");
            tripGrid.Children.Add(driverNotesFromLabel);

            var driverNotesToLabel = CreateGridLabel(0, 1);
            driverNotesToLabel.TextColor = Color.Red;
            driverNotesToLabel.FontAttributes = FontAttributes.Bold;
            driverNotesToLabel.SetBinding(Label.TextProperty, "JobOrder.DriverNotesTo");
            driverNotesToLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.IsReturn", converter: boolInverter);
            tripGrid.Children.Add(driverNotesToLabel);

            tripGrid.Children.Add(CreateGridCaption(1, "Employee"));

            var employeeNameLabel = CreateGridLabel(1, 1);
            employeeNameLabel.SetBinding(Label.TextProperty, "JobOrder.EmployeeName");
            tripGrid.Children.Add(employeeNameLabel);

            tripGrid.Children.Add(CreateGridCaption(2, "Pickup Address"));

            var employeeAddressLabel = CreateGridLabel(2, 1);
            employeeAddressLabel.SetBinding(Label.TextProperty, "JobOrder.EmployeeAddress");
            employeeAddressLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.EmployeeAddress", converter: stringToBoolConverter);
            tripGrid.Children.Add(employeeAddressLabel);

            var employeeCityStateZipLabel = CreateGridLabel(3, 1);
            employeeCityStateZipLabel.SetBinding(Label.TextProperty, "JobOrder.ECityStateZip");
            employeeCityStateZipLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.IsPickorReturn", converter: boolInverter);
            tripGrid.Children.Add(employeeCityStateZipLabel);

            tripGrid.Children.Add(CreateGridCaption(4, "Shift"));

            var shiftLabel = CreateGridLabel(4, 1);
            shiftLabel.SetBinding(Label.TextProperty, "JobOrder.Shift");
            tripGrid.Children.Add(shiftLabel);

            tripGrid.Children.Add(CreateGridCaption(5, "Position"));

            var positionLabel = CreateGridLabel(5, 1);
            positionLabel.SetBinding(Label.TextProperty, "JobOrder.Position");
            tripGrid.Children.Add(positionLabel);

            tripGrid.Children.Add(CreateGridCaption(6, "Customer"));

            var tripCustomerNameLabel = CreateGridLabel(6, 1);
            tripCustomerNameLabel.SetBinding(Label.TextProperty, "JobOrder.CustomerName");
            tripGrid.Children.Add(tripCustomerNameLabel);

            tripGrid.Children.Add(CreateGridCaption(7, "Customer Address"));

            var tripCustomerAddressLabel = CreateGridLabel(7, 1);
            tripCustomerAddressLabel.SetBinding(Label.TextProperty, "JobOrder.CustomerAddress1");
            tripCustomerAddressLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.CustomerAddress1", converter: stringToBoolConverter);
            tripGrid.Children.Add(tripCustomerAddressLabel);

            tripGrid.Children.Add(CreateGridCaption(8, "Customer Zip"));

            var tripCustomerZipLabel = CreateGridLabel(8, 1);
            tripCustomerZipLabel.SetBinding(Label.TextProperty, "JobOrder.CityStateZip");
            tripCustomerZipLabel.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.CityStateZip", converter: stringToBoolConverter);
            tripGrid.Children.Add(tripCustomerZipLabel);

            driverLayout.Children.Add(tripGrid);

            var directionsLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            var pickupDirectionButton = new Button
            {
                Text = "Pickup Direction",
                CommandParameter = "1",
                VerticalOptions = LayoutOptions.Center
            };
            pickupDirectionButton.Clicked += getDirections;
            directionsLayout.Children.Add(pickupDirectionButton);

            var dropOffDirectionButton = new Button
            {
                Text = "DropOff Direction",
                CommandParameter = "2",
                VerticalOptions = LayoutOptions.Center
            };
            dropOffDirectionButton.Clicked += getDirections;
            directionsLayout.Children.Add(dropOffDirectionButton);

            driverLayout.Children.Add(directionsLayout);

            var combineItemsLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            combineItemsLayout.SetBinding(VisualElement.IsVisibleProperty, "JobOrder.IsCombineOrder");

            ArbeitsEinträgeList = new ListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SeparatorColor = accentColor
            };
            ArbeitsEinträgeList.SetBinding(ListView.ItemsSourceProperty, "JobOrder.CombineItemList");

            var templateLoader = new CombineItemTemplateLoader();
            var combineItemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[]
            {
                combineItemTemplate,
                ArbeitsEinträgeList,
                combineItemsLayout,
                driverLayout,
                driverScrollView,
                rootGrid,
                this
            };
            templateLoader.root = this;
            ArbeitsEinträgeList.ItemTemplate = combineItemTemplate;

            combineItemsLayout.Children.Add(ArbeitsEinträgeList);
            driverLayout.Children.Add(combineItemsLayout);

            driverScrollView.Content = driverLayout;
            rootGrid.Children.Add(driverScrollView);

            CustomerMap = new Xamarin.Forms.Maps.Map();
            Grid.SetColumn(CustomerMap, 1);
            CustomerMap.SetBinding(Xamarin.Forms.Maps.Map.IsShowingUserProperty, "HasLocationPermission");
            rootGrid.Children.Add(CustomerMap);

            Content = rootGrid;
        }
    }
}
