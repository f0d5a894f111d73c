/*
 * Builds, in code, the list cell for one job order: a thin divider line, a two-column grid of
 * caption and value labels bound to the row's data, and two direction buttons. Value labels bind
 * by property path against the cell's binding context, and several rows hide themselves through a
 * converter looked up by resource key. Converters are searched for first in the resources of the
 * elements in parentValues, in array order, then in the application's resources; a missing key
 * throws. Button clicks go to handlers on root, so both fields must be set before LoadDataTemplate
 * runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalbeRio.Views
{
    public partial class JobOrderDetailsPortraitView : ContentView
    {
        private sealed partial class CombineItemTemplateLoader
        {
            /// <summary>
            /// Searched front to back, and the first element holding the key wins; entries that are
            /// not VisualElements are skipped, and a null array throws when FindResource iterates
            /// it.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Supplies the click handlers; if it is null, subscribing to Clicked throws while the
            /// cell is being built.
            /// </summary>
            internal JobOrderDetailsPortraitView root;

            /// <summary>
            /// Each call builds a fresh, independent cell tree, so the template can be applied to
            /// many rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell { IsEnabled = true };

                var layout = new StackLayout { Orientation = StackOrientation.Vertical };
                layout.Children.Add(new BoxView { Color = Color.FromRgb(15, 141, 68), HeightRequest = 1 });

                var grid = new Grid();
                // The caption column is fixed at 100 units, and the value column sizes to its
                // content.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Nine auto-height rows match grid row indices 0 through 8 used below.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                grid.Children.Add(CreateCaption("Employee"), 0, 0);
                grid.Children.Add(CreateValue("EmployeeName"), 1, 0);

                grid.Children.Add(CreateCaption("Pickup Address"), 0, 1);
                grid.Children.Add(CreateValue("EmployeeAddress", "EmployeeAddress", "stringToBoolConverter"), 1, 1);

                // Row 2 has no caption and continues the pickup address; boolInverter hides it
                // when IsPickorReturn is true.
                grid.Children.Add(CreateValue("ECityStateZip", "IsPickorReturn", "boolInverter"), 1, 2);

                grid.Children.Add(CreateCaption("Shift"), 0, 3);
                grid.Children.Add(CreateValue("Shift"), 1, 3);

                grid.Children.Add(CreateCaption("Position"), 0, 4);
                grid.Children.Add(CreateValue("Position"), 1, 4);

                grid.Children.Add(CreateCaption("Customer"), 0, 5);
                grid.Children.Add(CreateValue("CustomerName"), 1, 5);

                grid.Children.Add(CreateCaption("Customer Address"), 0, 6);
                grid.Children.Add(CreateValue("CustomerAddress1", "CustomerAddress1", "stringToBoolConverter"), 1, 6);

                grid.Children.Add(CreateCaption("Customer Zip"), 0, 7);
                grid.Children.Add(CreateValue("CityStateZip", "CityStateZip", "stringToBoolConverter"), 1, 7);

                // This caption shares its value's visibility binding, so both disappear together;
                // other captions stay visible even when their value is hidden.
                var dropoffCaption = CreateCaption("Drop-Off Address");
                dropoffCaption.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DropoffAddress", converter: (IValueConverter)FindResource("stringToBoolConverter")));
                grid.Children.Add(dropoffCaption, 0, 8);
                grid.Children.Add(CreateValue("DropoffAddress", "DropoffAddress", "stringToBoolConverter"), 1, 8);

                layout.Children.Add(grid);

                var buttons = new StackLayout { Orientation = StackOrientation.Vertical };

                var pickupButton = new Button { Text = "Pickup Direction", VerticalOptions = LayoutOptions.Center };
                // Both buttons carry the row's Idd as CommandParameter, so the root handlers can
                // tell which job order was tapped from the sender.
                pickupButton.SetBinding(Button.CommandParameterProperty, "Idd");
                pickupButton.Clicked += root.getPickupDirections;
                buttons.Children.Add(pickupButton);

                var dropoffButton = new Button { Text = "DropOff Direction", VerticalOptions = LayoutOptions.Center };
                dropoffButton.SetBinding(Button.CommandParameterProperty, "Idd");
                dropoffButton.Clicked += root.getDropOffDirections;
                buttons.Children.Add(dropoffButton);

                layout.Children.Add(buttons);

                cell.View = layout;
                return cell;
            }

            private static Label CreateCaption(string text)
            {
                return new Label { Text = text, TextColor = Color.FromRgb(158, 158, 158) };
            }

            /// <summary>
            /// Text is always bound, but visibility is bound only when visiblePath is given. The
            /// converter is resolved immediately, so an unknown converterKey fails during template
            /// creation, not during binding.
            /// </summary>
            private Label CreateValue(string textPath, string visiblePath = null, string converterKey = null)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, textPath);
                if (visiblePath != null)
                {
                    label.SetBinding(VisualElement.IsVisibleProperty,
                        new Binding(visiblePath, converter: (IValueConverter)FindResource(converterKey)));
                }
                return label;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Used only when no parent element holds the key; a null Application.Current falls
                // through to the exception.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
