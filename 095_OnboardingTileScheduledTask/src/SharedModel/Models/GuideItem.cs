using System;
using System.Globalization;
using System.Xml.Linq;

namespace SharedModel.Models
{
    /// <summary>
    /// One topic of the user guide's index: its title, the image and page it opens, and its
    /// priority (lower first), read from the topic element's attributes. A missing attribute
    /// leaves the value null (priority 0).
    /// </summary>
    public class GuideItem
    {
        public GuideItem(XElement topic)
        {
            Title = (string)topic.Attribute("title");
            Image = (string)topic.Attribute("image");
            Target = (string)topic.Attribute("target");
            int priority;
            Priority = int.TryParse((string)topic.Attribute("priority"), NumberStyles.Integer, CultureInfo.InvariantCulture, out priority) ? priority : 0;
        }

        public string Title { get; private set; }

        public string Image { get; private set; }

        public string Target { get; private set; }

        public int Priority { get; private set; }
    }
}
