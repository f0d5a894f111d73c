/*
 * Builds in code the visual tree for one list cell showing a job order item. LoadDataTemplate
 * creates a ViewCell holding a separator line, a two-column grid of caption and value labels bound
 * to the item's properties, and a stack of two direction buttons. FindConverter resolves the value
 * converters used by the visibility bindings, looking first in the owning view's resources and
 * then in the application's resources. The root field must be set before LoadDataTemplate runs,
 * because the buttons' Clicked handlers are taken from it.
 */
namespace ZalbeRio.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using ZalbeRio;
    using ZalbeRio.Converters;
    using ZalbeRio.Styles;

    public partial class JobOrderDetailsLandscapeView : global::Xamarin.Forms.ContentView
    {
        private sealed partial class CombineItemTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Owning view; supplies the resource dictionary searched first by FindConverter and
            /// the two Clicked handlers.
            /// </summary>
            internal JobOrderDetailsLandscapeView root;

            /// <summary>
            /// Returns a new ViewCell on each call, so every cell gets its own labels and buttons.
            /// The bindings carry no source, so each cell shows whichever item becomes its
            /// BindingContext.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Equal red, green and blue components make this a grey. It is shared by every
                // caption label so captions stand apart from the bound values.
                Color captionColor = new Color(0.6196078658103943, 0.6196078658103943, 0.6196078658103943, 1.0);
                // Either converter may be null if neither dictionary has the key. A binding given
                // a null converter passes the bound value through unconverted.
                IValueConverter stringToBoolConverter = FindConverter("stringToBoolConverter");
                IValueConverter boolInverter = FindConverter("boolInverter");

                ViewCell viewCell = new ViewCell();
                // Subscribes the view's handlers to these buttons; each new cell adds its own
                // subscription, so every cell's buttons keep a reference to root.
                viewCell.IsEnabled = true;

                StackLayout cellLayout = new StackLayout();
                cellLayout.Orientation = StackOrientation.Vertical;

                BoxView separator = new BoxView();
                // A one-unit-high bar drawn above the grid in every cell, so consecutive items are
                // visually divided.
                separator.Color = new Color(0.05882352963089943, 0.5529412031173706, 0.2666666805744171, 1.0);
                separator.HeightRequest = 1.0;
                cellLayout.Children.Add(separator);

                Grid grid = new Grid();
                // Column 0 is fixed at 100 units so captions line up across cells; column 1 sizes
                // to its bound value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Eight auto-height rows, numbered 0 to 7, one for each caption or value line
                // placed below. A child whose row index is not added here would not get its own
                // row.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Label employeeCaption = new Label { Text = "Employee", TextColor = captionColor };
                Grid.SetRow(employeeCaption, 0);
                Grid.SetColumn(employeeCaption, 0);
                grid.Children.Add(employeeCaption);

                Label employeeName = new Label();
                Grid.SetRow(employeeName, 0);
                Grid.SetColumn(employeeName, 1);
                employeeName.SetBinding(Label.TextProperty, new Binding("EmployeeName"));
                grid.Children.Add(employeeName);

                Label pickupCaption = new Label { Text = "Pickup Address", TextColor = captionColor };
                Grid.SetRow(pickupCaption, 1);
                Grid.SetColumn(pickupCaption, 0);
                grid.Children.Add(pickupCaption);

                Label employeeAddress = new Label();
                Grid.SetRow(employeeAddress, 1);
                Grid.SetColumn(employeeAddress, 1);
                employeeAddress.SetBinding(Label.TextProperty, new Binding("EmployeeAddress"));
                // Text and visibility both come from EmployeeAddress; visibility is the converted
                // value of that same string.
                employeeAddress.SetBinding(VisualElement.IsVisibleProperty, new Binding("EmployeeAddress", converter: stringToBoolConverter));
                grid.Children.Add(employeeAddress);

                // Row 2 has no caption, so the city, state and zip line sits under the pickup
                // address value as a continuation.
                Label employeeCityStateZip = new Label();
                Grid.SetRow(employeeCityStateZip, 2);
                Grid.SetColumn(employeeCityStateZip, 1);
                employeeCityStateZip.SetBinding(Label.TextProperty, new Binding("ECityStateZip"));
                // Visibility depends on a different property, IsPickorReturn, run through
                // boolInverter, rather than on this label's own text.
                employeeCityStateZip.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPickorReturn", converter: boolInverter));
                grid.Children.Add(employeeCityStateZip);

                Label shiftCaption = new Label { Text = "Shift", TextColor = captionColor };
                Grid.SetRow(shiftCaption, 3);
                Grid.SetColumn(shiftCaption, 0);
                grid.Children.Add(shiftCaption);

                Label shift = new Label();
                Grid.SetRow(shift, 3);
                Grid.SetColumn(shift, 1);
                shift.SetBinding(Label.TextProperty, new Binding("Shift"));
                grid.Children.Add(shift);

                Label positionCaption = new Label { Text = "Position", TextColor = captionColor };
                Grid.SetRow(positionCaption, 4);
                Grid.SetColumn(positionCaption, 0);
                grid.Children.Add(positionCaption);

                Label position = new Label();
                Grid.SetRow(position, 4);
                Grid.SetColumn(position, 1);
                position.SetBinding(Label.TextProperty, new Binding("Position"));
                grid.Children.Add(position);

                Label customerCaption = new Label { Text = "Customer", TextColor = captionColor };
                Grid.SetRow(customerCaption, 5);
                Grid.SetColumn(customerCaption, 0);
                grid.Children.Add(customerCaption);

                Label customerName = new Label();
                Grid.SetRow(customerName, 5);
                Grid.SetColumn(customerName, 1);
                customerName.SetBinding(Label.TextProperty, new Binding("CustomerName"));
                grid.Children.Add(customerName);

                Label customerAddressCaption = new Label { Text = "Customer Address", TextColor = captionColor };
                Grid.SetRow(customerAddressCaption, 6);
                Grid.SetColumn(customerAddressCaption, 0);
                grid.Children.Add(customerAddressCaption);

                Label customerAddress = new Label();
                Grid.SetRow(customerAddress, 6);
                Grid.SetColumn(customerAddress, 1);
                customerAddress.SetBinding(Label.TextProperty, new Binding("CustomerAddress1"));
                // Same pattern as the pickup address: the label's visibility is derived from the
                // string it displays.
                customerAddress.SetBinding(VisualElement.IsVisibleProperty, new Binding("CustomerAddress1", converter: stringToBoolConverter));
                grid.Children.Add(customerAddress);

                Label customerZipCaption = new Label { Text = "Customer Zip", TextColor = captionColor };
                Grid.SetRow(customerZipCaption, 7);
                Grid.SetColumn(customerZipCaption, 0);
                grid.Children.Add(customerZipCaption);

                Label customerCityStateZip = new Label();
                Grid.SetRow(customerCityStateZip, 7);
                Grid.SetColumn(customerCityStateZip, 1);
                customerCityStateZip.SetBinding(Label.TextProperty, new Binding("CityStateZip"));
                customerCityStateZip.SetBinding(VisualElement.IsVisibleProperty, new Binding("CityStateZip", converter: stringToBoolConverter));
                grid.Children.Add(customerCityStateZip);

                cellLayout.Children.Add(grid);

                StackLayout buttonLayout = new StackLayout();
                buttonLayout.Orientation = StackOrientation.Vertical;

                Button pickupButton = new Button();
                pickupButton.Text = "Pickup Direction";
                // The item's Idd is stored on the button as CommandParameter. No Command is set,
                // so it only travels with the button that the Clicked handler receives as sender.
                pickupButton.SetBinding(Button.CommandParameterProperty, new Binding("Idd"));
                pickupButton.VerticalOptions = LayoutOptions.Center;
                // Dereferences root; a null root throws here, after the grid has already been
                // built.
                pickupButton.Clicked += root.getPickupDirections;
                buttonLayout.Children.Add(pickupButton);

                Button dropOffButton = new Button();
                dropOffButton.Text = "DropOff Direction";
                dropOffButton.SetBinding(Button.CommandParameterProperty, new Binding("Idd"));
                dropOffButton.VerticalOptions = LayoutOptions.Center;
                dropOffButton.Clicked += root.getDropOffDirections;
                buttonLayout.Children.Add(dropOffButton);

                cellLayout.Children.Add(buttonLayout);
                viewCell.View = cellLayout;
                return viewCell;
            }

            /// <summary>
            /// Returns the first entry found under key, in the view's resources and then in the
            /// application's. It returns null when neither holds the key.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                {
                    // An entry found here that is not an IValueConverter yields null through the
                    // as cast. The application dictionary is not searched in that case.
                    return value as IValueConverter;
                }
                // Application.Current is checked for null so the lookup still returns, with null,
                // when no application instance is available.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value as IValueConverter;
                }
                return null;
            }
        }
    }
}
