/*
 * Builds the shift-order page's control tree, either by loading XAML at runtime when a resource
 * loader or XAML file provider can supply it, or by constructing it in code. Controls bind by
 * property name to the page's binding context. CanEdit swaps read-only labels for editors that sit
 * in the same grid cells.
 */
namespace ZalbeRio.Pages {
    using System.Reflection;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ZalbeRio.Converters;
    using ZalbeRio.Localization;
    using ZalbeRio.Styles;
    using ZalbeRio.Views;
    
    
    public partial class CustomerOrderItemPage : ZalbeRio.Pages.CustomerOrderItemPageXaml {

        internal Image EmployeeImage;

        internal BindablePicker PositionPicker;

        private void __InitComponentRuntime() {
            this.LoadFromXaml(typeof(CustomerOrderItemPage));
        }

        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
                global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery query = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery() {
                        AssemblyName = typeof(CustomerOrderItemPage).GetTypeInfo().Assembly.GetName(),
                        ResourcePath = "Pages/CustomerOrderItemPage.xaml",
                        Instance = this,
                    };
                if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(query)) {
                    this.__InitComponentRuntime();
                    return;
                }
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) {
                if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                    this.__InitComponentRuntime();
                    return;
                }
            }

            var boolInverter = new InverseBooleanConverter();
            var resources = new ResourceDictionary();
            resources.MergedWith = typeof(ApplicationStyles);
            resources.Add("boolInverter", boolInverter);
            this.Resources = resources;

            double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double microSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            var employeeImage = new Image {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(3, 0, 0, 0),
            };
            var positionPicker = new BindablePicker();

            this.EmployeeImage = employeeImage;
            this.PositionPicker = positionPicker;

            global::Xamarin.Forms.Internals.INameScope nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this);
            if ((nameScope == null)) {
                nameScope = new global::Xamarin.Forms.Internals.NameScope();
            }
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("EmployeeImage", this.EmployeeImage);
            if ((this.EmployeeImage.StyleId == null)) {
                this.EmployeeImage.StyleId = "EmployeeImage";
            }
            nameScope.RegisterName("PositionPicker", this.PositionPicker);
            if ((this.PositionPicker.StyleId == null)) {
                this.PositionPicker.StyleId = "PositionPicker";
            }

            Title = Translate("OrderShift");

            var rootLayout = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var activityIndicator = new ActivityIndicator();
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowActivityIndicator");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "ShowActivityIndicator");
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            rootLayout.Children.Add(activityIndicator);

            var scrollView = new ScrollView();
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: boolInverter));
            scrollView.Style = FindStyle("Content");
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));

            var contentLayout = new StackLayout();

            // Order shift section
            var shiftLayout = new StackLayout();

            var shiftHeader = new Label();
            shiftHeader.Style = FindStyle("Subheading");
            shiftHeader.Text = Translate("Shift");
            shiftLayout.Children.Add(shiftHeader);

            var orderGrid = new Grid { Margin = new Thickness(8) };
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            orderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            orderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            orderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            orderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var statusCaption = CreateCaptionLabel("Status");
            PlaceInGrid(orderGrid, statusCaption, 0, 0, 1);

            var statusLabel = new Label {
                FontSize = mediumSize,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            };
            statusLabel.SetBinding(Label.TextProperty, "Status");
            PlaceInGrid(orderGrid, statusLabel, 0, 1, 2);

            var filledByCaption = CreateCaptionLabel("FilledBy");
            PlaceInGrid(orderGrid, filledByCaption, 1, 0, 1);

            var employeeLabel = new Label {
                FontSize = mediumSize,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            };
            employeeLabel.SetBinding(Label.TextProperty, "Employee");
            PlaceInGrid(orderGrid, employeeLabel, 1, 1, 2);

            PlaceInGrid(orderGrid, employeeImage, 2, 1, 2);

            var startCaption = CreateCaptionLabel("Start");
            PlaceInGrid(orderGrid, startCaption, 3, 0, 1);

            var startDatePicker = new DatePicker();
            startDatePicker.SetBinding(DatePicker.DateProperty, "StartDate");
            startDatePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            PlaceInGrid(orderGrid, startDatePicker, 3, 1, 1);

            var startTimePicker = new TimePicker();
            startTimePicker.SetBinding(TimePicker.TimeProperty, "StartTime");
            startTimePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            PlaceInGrid(orderGrid, startTimePicker, 3, 2, 1);

            var endCaption = CreateCaptionLabel("End");
            PlaceInGrid(orderGrid, endCaption, 4, 0, 1);

            var endDatePicker = new DatePicker();
            endDatePicker.SetBinding(DatePicker.DateProperty, "EndDate");
            endDatePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            PlaceInGrid(orderGrid, endDatePicker, 4, 1, 1);

            var endTimePicker = new TimePicker();
            endTimePicker.SetBinding(TimePicker.TimeProperty, "EndTime");
            endTimePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            PlaceInGrid(orderGrid, endTimePicker, 4, 2, 1);

            var positionCaption = CreateCaptionLabel("Position");
            PlaceInGrid(orderGrid, positionCaption, 5, 0, 1);

            positionPicker.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("Positions", BindingMode.OneWay));
            positionPicker.DisplayMemberPath = "Title";
            positionPicker.SelectedValuePath = "Id";
            positionPicker.SetBinding(BindablePicker.SelectedValueProperty, new Binding("SelectedPositionId", BindingMode.TwoWay));
            positionPicker.SetBinding(Picker.SelectedIndexProperty, new Binding("SelectedPositionIndex", BindingMode.TwoWay));
            positionPicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            PlaceInGrid(orderGrid, positionPicker, 5, 1, 2);

            var customerNotesCaption = new Label { Text = "Notes for RenreFen" };
            PlaceInGrid(orderGrid, customerNotesCaption, 6, 0, 3);

            var customerNotesLabel = new Label { IsEnabled = false };
            customerNotesLabel.SetBinding(Label.TextProperty, "CustomerNotes");
            customerNotesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEdit", converter: boolInverter));
            PlaceInGrid(orderGrid, customerNotesLabel, 7, 0, 3);

            var customerNotesLayout = new StackLayout();
            customerNotesLayout.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            var customerNotesEditor = new Editor();
            customerNotesEditor.SetBinding(Editor.TextProperty, "CustomerNotes");
            customerNotesLayout.Children.Add(customerNotesEditor);
            var customerNotesHint = new Label {
                Text = "Not visible to employees",
                FontSize = microSize,
                Margin = new Thickness(4, -8, 0, 8),
            };
            customerNotesLayout.Children.Add(customerNotesHint);
            PlaceInGrid(orderGrid, customerNotesLayout, 7, 0, 3);

            var specialRequirementsCaption = new Label { Text = Translate("SpecialRequirements") };
            PlaceInGrid(orderGrid, specialRequirementsCaption, 8, 0, 3);

            var employeeNotesLabel = new Label { IsEnabled = false };
            employeeNotesLabel.SetBinding(Label.TextProperty, "EmployeeNotes");
            employeeNotesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEdit", converter: boolInverter));
            PlaceInGrid(orderGrid, employeeNotesLabel, 9, 0, 3);

            var employeeNotesLayout = new StackLayout();
            employeeNotesLayout.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            var employeeNotesEditor = new Editor();
            employeeNotesEditor.SetBinding(Editor.TextProperty, "EmployeeNotes");
            employeeNotesLayout.Children.Add(employeeNotesEditor);
            var employeeNotesHint = new Label {
                Text = "Visible to employees",
                FontSize = microSize,
                Margin = new Thickness(4, -8, 0, 8),
            };
            employeeNotesLayout.Children.Add(employeeNotesHint);
            PlaceInGrid(orderGrid, employeeNotesLayout, 9, 0, 3);

            shiftLayout.Children.Add(orderGrid);

            var updateButton = new Button {
                Text = Translate("Update"),
                HorizontalOptions = LayoutOptions.End,
            };
            updateButton.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            updateButton.SetBinding(Button.CommandProperty, "UpdateCommand");
            shiftLayout.Children.Add(updateButton);

            var timeSlipButton = new Button {
                Text = Translate("GoToTimeSlip"),
                HorizontalOptions = LayoutOptions.End,
            };
            timeSlipButton.SetBinding(VisualElement.IsVisibleProperty, "CanConfirmTime");
            timeSlipButton.SetBinding(Button.CommandProperty, "GoToTimeSlipCommand");
            shiftLayout.Children.Add(timeSlipButton);

            contentLayout.Children.Add(shiftLayout);

            // Time slip section
            var timeSlipLayout = new StackLayout();
            timeSlipLayout.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");

            var timeSlipHeader = new Label();
            timeSlipHeader.Style = FindStyle("Subheading");
            timeSlipHeader.Text = Translate("TimeSlip");
            timeSlipLayout.Children.Add(timeSlipHeader);

            var timeSlipGrid = new Grid { Margin = new Thickness(8) };
            timeSlipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeSlipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeSlipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeSlipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeSlipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            timeSlipGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            timeSlipGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var timeCaption = CreateCaptionLabel("Time");
            timeCaption.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, timeCaption, 0, 0, 1);

            var timeLabel = CreateTimeSlipValueLabel("Time", mediumSize);
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, timeLabel, 0, 1, 1);

            var shiftHoursCaption = CreateCaptionLabel("ShiftHours");
            shiftHoursCaption.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, shiftHoursCaption, 1, 0, 1);

            var shiftHoursLabel = CreateTimeSlipValueLabel("ShiftHours", mediumSize);
            shiftHoursLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, shiftHoursLabel, 1, 1, 1);

            var breakCaption = CreateCaptionLabel("Break");
            breakCaption.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, breakCaption, 2, 0, 1);

            var breakLabel = CreateTimeSlipValueLabel("BreakDuration", mediumSize);
            breakLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, breakLabel, 2, 1, 1);

            var totalCaption = CreateCaptionLabel("Total");
            totalCaption.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, totalCaption, 3, 0, 1);

            var totalLabel = CreateTimeSlipValueLabel("TotalHours", mediumSize);
            totalLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeConfirmed");
            PlaceInGrid(timeSlipGrid, totalLabel, 3, 1, 1);

            var confirmedByCaption = CreateCaptionLabel("ConfirmedBy");
            confirmedByCaption.Margin = new Thickness(15, 0, 0, 0);
            PlaceInGrid(timeSlipGrid, confirmedByCaption, 4, 0, 1);

            var confirmedLabel = CreateTimeSlipValueLabel("ConfirmedText", mediumSize);
            PlaceInGrid(timeSlipGrid, confirmedLabel, 4, 1, 1);

            timeSlipLayout.Children.Add(timeSlipGrid);
            contentLayout.Children.Add(timeSlipLayout);

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);

            Content = rootLayout;
        }

        private static string Translate(string key) {
            var extension = new TranslateExtension { Text = key };
            return (string)extension.ProvideValue(null);
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application-wide
        /// dictionary, whose indexer throws when the key is absent there too.
        /// </summary>
        private Style FindStyle(string key) {
            object value;
            if (Resources.TryGetValue(key, out value)) {
                return (Style)value;
            }
            return (Style)Application.Current.Resources[key];
        }

        private static Label CreateCaptionLabel(string key) {
            return new Label {
                Text = Translate(key),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
            };
        }

        private static Label CreateTimeSlipValueLabel(string path, double fontSize) {
            var label = new Label {
                IsEnabled = false,
                Margin = new Thickness(15, 0, 0, 0),
                FontSize = fontSize,
                VerticalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private static void PlaceInGrid(Grid grid, View view, int row, int column, int columnSpan) {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            // A span of 1 is the grid default, so it is only set for wider cells, such as the
            // three-column notes rows.
            if (columnSpan > 1) {
                Grid.SetColumnSpan(view, columnSpan);
            }
            grid.Children.Add(view);
        }
    }
}
