/*
 * Font metrics for text layout: character and substring widths, vertical measures, style, weight
 * and a color packed in a uint.
 */
namespace com.prirovel.client.sys
{
    public interface SysFont
    {
        float charWidth(char c);
        float stringWidth(string s, int offset, int len);
        float size();
        float height();
        float ascent();
        float descent();
        float leading();
        System.Windows.FontStyle style();
        System.Windows.FontWeight weight();
        uint color();
        float baseline();
    }
}
