/*
 * Builds the row template for the upcoming-jobs list: one ViewCell whose coloured card stacks
 * rider names, the customer address, driver notes and a pickup line, each bound by property path
 * to the row's item. Several controls come in pairs keyed on IsReturn, one bound to it directly
 * and its partner bound through the boolInverter converter, so a return trip and an outbound trip
 * show different notes, times and View Trip buttons. GetConverter supplies every converter by
 * resource key, looking in the page's resources before the application's.
 */
using ZalbeRio.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Styles;
using Xamarin.Essentials;

namespace ZalbeRio.Pages
{
    public partial class UpCommmingJobSearchPage : UpCommmingJobSearchPageXaml
    {
        /// <summary>
        /// Each call builds a brand-new cell tree with its own bindings and Clicked subscriptions,
        /// so no controls are shared between rows. The binding paths resolve against whatever
        /// BindingContext the list assigns to the cell.
        /// </summary>
        private object LoadDataTemplate()
        {
            var cell = new ViewCell { IsEnabled = true };
            var outerLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            var cardLayout = new StackLayout();
            // The card's background comes from the item's bgcolour property, so each row can be
            // coloured by its data.
            cardLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("bgcolour"));

            // Rider names, including the riders of a combined order
            var employeeLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            var employeeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // A date-style format string is attached to the rider-name binding; the text shown is
            // whatever that format produces for the EmployeeName value.
            employeeLabel.SetBinding(Label.TextProperty, new Binding("EmployeeName", stringFormat: "{0:MMM d, yyyy}"));
            employeeLayout.Children.Add(employeeLabel);

            // Slot 0 of a combined order has its own container. It is visible only when
            // IsCombineOrder is set, and its label is shown or hidden by passing the slot's name
            // through stringToBoolConverter.
            var firstCombineLayout = new AbsoluteLayout();
            firstCombineLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCombineOrder"));
            var firstCombineLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // The path indexes into CombineOrderList. Slot 0 is bound here, and the loop below
            // binds slots 1 to 14, which gives 15 fixed rider slots in all.
            firstCombineLabel.SetBinding(Label.TextProperty, new Binding("CombineOrderList[0].EmployeeName"));
            firstCombineLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CombineOrderList[0].EmployeeName", converter: GetConverter("stringToBoolConverter")));
            firstCombineLayout.Children.Add(firstCombineLabel);
            employeeLayout.Children.Add(firstCombineLayout);

            var combineLayout = new StackLayout { Margin = new Thickness(0, 0, 0, 0) };
            combineLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCombineOrder"));
            // The converter is looked up once and reused for all 14 labels. If the key is not
            // found, GetConverter returns null, the bindings run with no converter, and the raw
            // count goes to IsVisible.
            var countConverter = GetConverter("StringIntToBoolConverter");
            // The loop creates a fixed set of labels rather than a bindable list, so riders at
            // index 15 or higher in CombineOrderList have no label.
            for (int i = 1; i <= 14; i++)
            {
                var combineLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                combineLabel.SetBinding(Label.TextProperty, new Binding("CombineOrderList[" + i + "].EmployeeName"));
                // Every label binds the same CombineOrderCount, but each passes its own index as a
                // string parameter. For example, the label for CombineOrderList[3] passes "3", so
                // the converter can decide visibility from the count and that index together.
                combineLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("CombineOrderCount", converter: countConverter, converterParameter: i.ToString()));
                combineLayout.Children.Add(combineLabel);
            }
            employeeLayout.Children.Add(combineLayout);
            cardLayout.Children.Add(employeeLayout);

            // Customer address
            var customerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var customerNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            customerNameLabel.SetBinding(Label.TextProperty, new Binding("CustomerName"));
            customerLayout.Children.Add(customerNameLabel);

            var address1Label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            address1Label.SetBinding(Label.TextProperty, new Binding("CustomerAddress1"));
            customerLayout.Children.Add(address1Label);

            var address2Label = new Label { VerticalOptions = LayoutOptions.Center };
            address2Label.SetBinding(Label.TextProperty, new Binding("CustomerAddress2"));
            customerLayout.Children.Add(address2Label);

            var cityStateZipLabel = new Label();
            cityStateZipLabel.SetBinding(Label.TextProperty, new Binding("CityStateZip"));
            customerLayout.Children.Add(cityStateZipLabel);
            cardLayout.Children.Add(customerLayout);

            // Driver notes
            var notesHeaderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            notesHeaderLayout.Children.Add(new Label
            {
                Text = "Driver Notes",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold
            });
            cardLayout.Children.Add(notesHeaderLayout);

            // The inverter is shared by every binding that must show the opposite of IsReturn or
            // IsBusy.
            var boolInverter = GetConverter("boolInverter");

            var notesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            notesLayout.Children.Add(new Label
            {
                Text = "Notes: ",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start
            });

            var notesFromLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Start
            };
            // The "from" note appears only on return trips. The "to" note below uses the inverted
            // IsReturn, so the two labels swap according to the trip direction.
            notesFromLabel.SetBinding(Label.TextProperty, new Binding("DriverNotesfrom"));
            notesFromLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn"));
            notesLayout.Children.Add(notesFromLabel);

            var notesToLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Center
            };
            notesToLabel.SetBinding(Label.TextProperty, new Binding("DriverNotesTo"));
            notesToLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn", converter: boolInverter));
            notesLayout.Children.Add(notesToLabel);
            cardLayout.Children.Add(notesLayout);

            // Pickup date and time
            var pickupLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            pickupLayout.Children.Add(new Label
            {
                Text = "Pickup:",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.NoWrap
            });

            var neededOnLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // The pickup date shows only the month abbreviation and day, for example "Mar 7", with
            // no year.
            neededOnLabel.SetBinding(Label.TextProperty, new Binding("NeededOn", stringFormat: "{0:MMM d}"));
            pickupLayout.Children.Add(neededOnLabel);

            var startTimeLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap
            };
            // The backslash escapes the colon so the format writes it as a literal separator
            // between hours and minutes. The start time is shown for outbound trips and the end
            // time for return trips.
            startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:hh\\:mm tt}"));
            startTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn", converter: boolInverter));
            pickupLayout.Children.Add(startTimeLabel);

            var endTimeLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap
            };
            endTimeLabel.SetBinding(Label.TextProperty, new Binding("EndTime", stringFormat: "{0:hh\\:mm tt}"));
            endTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn"));
            pickupLayout.Children.Add(endTimeLabel);

            var detailLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            detailLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn", converter: boolInverter));
            var detailButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Text = "View Trip",
                HorizontalOptions = LayoutOptions.End
            };
            // The item's Idd travels as the button's CommandParameter. No Command is bound, so the
            // Clicked handler must read the parameter from the sender to know which job was
            // tapped.
            detailButton.SetBinding(Button.CommandParameterProperty, new Binding("Idd"));
            detailButton.Clicked += ShowDetail;
            // The button is disabled while the item's IsBusy is true, which blocks repeated taps
            // during work on that row.
            detailButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: boolInverter));
            detailLayout.Children.Add(detailButton);
            pickupLayout.Children.Add(detailLayout);

            var returnDetailLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            // This container uses the opposite visibility to detailLayout, so only one View Trip
            // button shows per row. The two buttons differ only in their handler, ShowDetail or
            // ShowDetailreturn.
            returnDetailLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturn"));
            var returnDetailButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                Text = "View Trip",
                HorizontalOptions = LayoutOptions.End
            };
            returnDetailButton.SetBinding(Button.CommandParameterProperty, new Binding("Idd"));
            returnDetailButton.Clicked += ShowDetailreturn;
            returnDetailButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: boolInverter));
            returnDetailLayout.Children.Add(returnDetailButton);
            pickupLayout.Children.Add(returnDetailLayout);

            cardLayout.Children.Add(pickupLayout);
            outerLayout.Children.Add(cardLayout);
            // The outer vertical stack wraps the card. The cell is returned as object, so callers
            // receive it untyped.
            cell.View = outerLayout;
            return cell;
        }

        /// <summary>
        /// Resolves a converter by key, checking the page's own ResourceDictionary first so that a
        /// page-level entry overrides an application-level one with the same key.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            object value;
            // The 'as' cast means an entry that exists but is not an IValueConverter yields null.
            // In that case the application dictionary is not consulted.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            // Returns null when neither dictionary holds the key. Bindings built with a null
            // converter pass the source value through unchanged.
            return null;
        }
    }
}
