using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace BaseRadioControllers.Controller
{
    /// <summary>
    /// This class is a helper for handling the seperate pivots. It packages, 
    /// the variables for each pivot that are declared in the page into an array to make 
    /// it easier to manage.
    /// </summary>
    public class PivotController
    {
      public PivotController()
      {
         
      }

      /// <summary>
      /// Indexes into mMenuControllers, which nothing shown here ever assigns, so an instance needs
      /// the array set by a subclass before the indexer is used.
      /// </summary>
      public Mirovia.Controller.Menu.RadioMenuController this[int key]
      {
          get { return mMenuControllers[key]; }
          set { mMenuControllers[key] = value; }
      }

      protected Mirovia.Controller.Menu.RadioMenuController[] mMenuControllers = null;
      
 
    }

}
