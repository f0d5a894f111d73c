/*
 * Extends the Xamarin.Forms Picker with a two-way SelectedValue that stays in step with
 * SelectedItem in both directions. Picking an item writes its value, and a new value or a new
 * ItemsSource looks up the matching item. Values are read by reflection from the member named by
 * SelectedValuePath, or are the item itself when no path is set.
 */
using System.Reflection;
using Xamarin.Forms;

namespace ZalbeRio.Views
{
    /// <summary>
    /// A Picker that shows DisplayMemberPath of each item and binds SelectedValue to the
    /// SelectedValuePath member of the selected item.
    /// </summary>
    public class BindablePicker : Picker
    {
        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((BindablePicker)bindable).SelectByValue());

        private string displayMemberPath;

        public BindablePicker()
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(SelectedItem))
                {
                    // Setting SelectedItem from SelectByValue also arrives here and writes back
                    // the same value. A bindable property only raises its change callback when the
                    // value differs, so the round trip stops.
                    SelectedValue = SelectedItem == null ? null : ValueOf(SelectedItem);
                }
                else if (e.PropertyName == nameof(ItemsSource))
                {
                    SelectByValue();
                }
            };
        }

        public string DisplayMemberPath
        {
            get { return displayMemberPath; }
            set
            {
                displayMemberPath = value;
                ItemDisplayBinding = new Binding(value);
            }
        }

        public string SelectedValuePath { get; set; }

        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        private object ValueOf(object item)
        {
            // A path that names no public property gives null for every item.
            return SelectedValuePath == null ? item : item.GetType().GetRuntimeProperty(SelectedValuePath)?.GetValue(item);
        }

        private void SelectByValue()
        {
            if (ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // object.Equals compares boxed values by value, so a boxed Guid SelectedValue
                // matches an item's equal Guid property.
                if (Equals(ValueOf(item), SelectedValue))
                {
                    SelectedItem = item;
                    return;
                }
            }

            // A value no item holds (a cleared form) shows no selection.
            SelectedIndex = -1;
        }
    }
}
