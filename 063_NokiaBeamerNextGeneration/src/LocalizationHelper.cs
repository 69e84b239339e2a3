using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace Nokia.Beamer.NextGeneration
{
  /// <summary>
  /// Only the static method is used, so the class keeps no state.
  /// </summary>
  public class LocalizationHelper
  {
    /// <summary>
    /// Rebuilds the content of the provided Paragraph: every {n} marker found
    /// in a Run is replaced by the inline element located n positions after
    /// the marker within the original content.
    /// </summary>
    /// <param name="paragraph"> Paragraph with positionned data attribute. May
    /// contain InlineUIContainer. </param>
    public static void GenerateParagraphContent(Paragraph paragraph)
    {
      // The original inlines are moved into this list before rebuilding, so placeholder targets
      // can be found by their original index while the paragraph is refilled.
      List<Inline> cpyList = new List<Inline>();
      var tmpCollection = paragraph.Inlines;
      // The loop stops at the original count; indexes past it are never visited as the current
      // element.
      int iNextAllowedIndex = paragraph.Inlines.Count;
      int i = 0;

      //backup inline element, and clean
      while (paragraph.Inlines.Count > 0)
      {
        var InlineItem = paragraph.Inlines[0];
        paragraph.Inlines.RemoveAt(0);
        cpyList.Add(InlineItem);
      }
      int iMinimumNextIndex = 0;
      //Begin provided content analysis (searching pattern: {#}position) 
      while (i < iNextAllowedIndex)
      {
        Run subSequence = cpyList[i] as Run;
        // Elements pulled in through a placeholder are skipped rather than added a second time,
        // because the next index moves past the furthest target used.
        iMinimumNextIndex = i + 1;

        //If not a Run, just add back the sequence and step-up to next one
        if (subSequence == null)
        {
          tmpCollection.Add(cpyList[i]);
          i = iMinimumNextIndex;
          continue;
        }
        // Counts the placeholders seen so far in this Run. Example: in the Run at i=0, "{0}" is
        // the first placeholder and gives target 0+0+1 = 1.
        int iCurrentDataIncrement = 0;
        //Start analysis
        String drawableContentLeft = subSequence.Text;
        //search for pattern, not using regular expression due to performance matters
        while (drawableContentLeft.Length > 0)
        {
          int iStartIndex = drawableContentLeft.IndexOf("{");
          //Search first pattern
          if (iStartIndex != -1)
          {
            String staticText = drawableContentLeft.Substring(0, iStartIndex);
            drawableContentLeft = drawableContentLeft.Substring(iStartIndex + 1);
            //Add text to the left of the data position
            tmpCollection.Add(new Run()
              {
                Text = staticText
              });
            // A "{" with no "}" drops its text and ends the loop, because drawableContentLeft then
            // holds no "{" and is added as plain text.
            int iEndIndex = drawableContentLeft.IndexOf("}");
            //Search second pattern
            if (iEndIndex != -1)
            {
              String sNewPosition = drawableContentLeft.Substring(0, iEndIndex);
              drawableContentLeft = drawableContentLeft.Substring(iEndIndex + 1);
              // Throws FormatException when the text between braces is not a whole number, and a
              // target past the list throws ArgumentOutOfRangeException.
              int iTargetIndex = int.Parse(sNewPosition);
              iCurrentDataIncrement++;

              iTargetIndex += i + iCurrentDataIncrement;

              //When position exeed the currently read element, update the next step accordingly
              if (iTargetIndex >= iMinimumNextIndex)
              {
                iMinimumNextIndex = iTargetIndex + 1;
              }

              //Add data.
              tmpCollection.Add(cpyList[iTargetIndex]);
            }
          }//No pattern found, add text and finish
          else
          {
            tmpCollection.Add(new Run()
              {
                Text = drawableContentLeft
              });
            drawableContentLeft = "";
          }
        }
        i = iMinimumNextIndex;
      }
    }
  }
}
