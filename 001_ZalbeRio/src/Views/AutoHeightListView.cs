/*
 * A ListView that requests its own height from its item count so it can sit inside a scrolling
 * layout.
 */
using System.Collections;
using Xamarin.Forms;

namespace ZalbeRio.Views
{
    public class AutoHeightListView : ListView
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var emptySize = new Size(40, 40);

            if (this.ItemsSource is IList list)
            {
                var templatedHeaderHeight = 0.0;

                // A header allowance of 200 is added only when TemplatedItems is non-null and has
                // at least one entry.
                if (this.TemplatedItems != null)
                {
                    if(this.TemplatedItems.Count > 0)
                    templatedHeaderHeight = 200.0;
                }


                // Five or more items are capped at 500 with no header allowance; three items with
                // templated items give 3 × 50 + 200 = 350.
                var desiredHeightConstraint = list.Count >= 5 ? 500 : (list.Count * 50) + templatedHeaderHeight;

                return new SizeRequest(new Size(this.Width, desiredHeightConstraint), emptySize);
            }

            // An ItemsSource that is not an IList, including null, gets only the 40 × 40 size.
            return new SizeRequest(emptySize);
        }
    }
}
