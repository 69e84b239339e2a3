/*
 * Builds a list of Program items that is either empty or prefilled with four samples, as chosen by
 * the constructor flag. Later changes raise the usual ObservableCollection notifications.
 */
using System.Collections.ObjectModel;
using Microsoft.Phone.Controls;

namespace dorledex.CustomControls
{
    public class ProgramCollection : ObservableCollection<Program>
    {
        /// <summary>
        /// With Autodata false nothing is added, so callers that pass false must add items
        /// themselves.
        /// </summary>
        public ProgramCollection(bool Autodata)
        {
            if (Autodata)
            {
                // Each sample takes five strings and six flags. All four share the same clip path.
                // They differ in title, in the second text (an episode count or a time), in the
                // thumbnail and logo URLs, and in the flag pattern.
                Add(new Program("Dallas Cowboys Cheerleaders 6", "3 episodes", "http://guide.example/guide/v3/icon/partner/hd_3pg/4.0/thumbnail/folder/4761/1679358/180x135.light.png", "/Clips/Castle_S2-0N-NT1.1_DES_chapter_1.wmv", "http://upload.wikimedia.org/wikipedia/commons/thumb/5/51/Disney_Channel_wordmark.svg/207px-Disney_Channel_wordmark.svg.png", true, false, false, false, true, false));
                Add(new Program("Necessary Roughness", "00:30", "http://guide.example/guide/v3/icon/partner/hd_3pg/4.0/thumbnail/folder/2254/1524843/180x135.light.png", "/Clips/Castle_S2-0N-NT1.1_DES_chapter_1.wmv", "http://upload.wikimedia.org/wikipedia/en/thumb/c/c1/PerfectUSA.svg/200px-PerfectUSA.svg.png", false, true, false, false, false, true));
                Add(new Program("Alphas", "1:47", "http://guide.example/guide/v3/icon/partner/hd_3pg/4.0/thumbnail/folder/2253/1473514/180x135.light.png", "/Clips/Castle_S2-0N-NT1.1_DES_chapter_1.wmv", "http://upload.wikimedia.org/wikipedia/en/thumb/3/3f/NBC_logo.svg/160px-NBC_logo.svg.png", false, false, true, true, false, false));
                Add(new Program("Bachelor Party Vegas", "7 episodes", "http://guide.example/guide/v3/icon/partner/hd_3pg/4.0/thumbnail/folder/3043/1555831/180x135.light.png", "/Clips/Castle_S2-0N-NT1.1_DES_chapter_1.wmv", "http://upload.wikimedia.org/wikipedia/commons/thumb/9/9d/Univision_logo.svg/98px-Univision_logo.svg.png", true, true, true, false, false, false));
            }
        }
    }
}
