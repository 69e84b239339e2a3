/*
 * Appends the text form of each recorded action, in enumeration order, to one shared
 * StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using nokia.test.applicationtestlib.Playback;

namespace Nokia.RecordAndPlay.UITestManager.ViewModel
{
    public class TestCaseHelper
    {
        public static void WriteAsText(StringBuilder sb, IEnumerable<RecordedItem> userActions)
        {
            foreach (var recordedItem in userActions)
            {
                recordedItem.WriteAsText(sb);
            }
        }
    }
}
