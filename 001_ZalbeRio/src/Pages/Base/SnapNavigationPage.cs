/*
 * Sets up the navigation bar to use a green background and white text, whichever constructor is
 * used.
 */
using ZalbeRio.Styles;
using Xamarin.Forms;

namespace ZalbeRio.Pages.Base
{
   public class SnapNavigationPage : NavigationPage
   {
      public SnapNavigationPage(Page root) : base(root)
      {
         Init();
      }

      public SnapNavigationPage()
      {
         Init();
      }

      /// <summary>
      /// Both constructors call this, so a page made with or without a root page gets the same bar
      /// colors.
      /// </summary>
      void Init()
      {
         BarBackgroundColor = Color.FromHex("#009900");
         BarTextColor = Color.White;
      }
   }
}
