/*
 * Renders TableSection headers on Android. When a section has no title, the default text cell is
 * hidden, its child views are removed, and its minimum height and padding are set to zero so it
 * takes no space. Titled sections keep the base renderer's cell unchanged.
 */
using Android.Content;
using Android.Views;
using ZalbeRio.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TableSection), typeof(TableSectionHeaderRenderer))]
namespace ZalbeRio.Droid.Renderers
{
    public class TableSectionHeaderRenderer : TextCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context) as ViewGroup;
            if (string.IsNullOrEmpty((item as TextCell).Text))
            {
                cell.Visibility = ViewStates.Gone;


                while (cell.ChildCount > 0)
                {
                    cell.RemoveViewAt(0);
                }

                cell.SetMinimumHeight(0);
                cell.SetPadding(0, 0, 0, 0);
            }

            return cell;
        }
    }
}
