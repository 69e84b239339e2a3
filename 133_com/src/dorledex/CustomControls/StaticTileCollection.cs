/*
 * Uses the same switch as ProgramCollection, but fills four Program items through a three-argument
 * constructor. Each gets only a title, a logo URL and a true flag.
 */
using System.Collections.ObjectModel;
using Microsoft.Phone.Controls;

namespace dorledex.CustomControls
{
    public class StaticTileCollection : ObservableCollection<Program>
    {
        public StaticTileCollection(bool Autodata)
        {
            if (Autodata)
            {
                // Titles and logo URLs match the four samples in ProgramCollection, so both lists
                // line up entry for entry when Autodata is true.
                Add(new Program("Dallas Cowboys Cheerleaders 6", "http://upload.wikimedia.org/wikipedia/commons/thumb/5/51/Disney_Channel_wordmark.svg/207px-Disney_Channel_wordmark.svg.png", true));
                Add(new Program("Necessary Roughness", "http://upload.wikimedia.org/wikipedia/en/thumb/c/c1/PerfectUSA.svg/200px-PerfectUSA.svg.png", true));
                Add(new Program("Alphas", "http://upload.wikimedia.org/wikipedia/en/thumb/3/3f/NBC_logo.svg/160px-NBC_logo.svg.png", true));
                Add(new Program("Bachelor Party Vegas", "http://upload.wikimedia.org/wikipedia/commons/thumb/9/9d/Univision_logo.svg/98px-Univision_logo.svg.png", true));

            }
        }
    }
}
