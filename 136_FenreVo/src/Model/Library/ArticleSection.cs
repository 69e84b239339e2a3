/*
 * A titled group of text articles. The constructor starts Articles as an empty list rather than
 * null.
 */
using System.Collections.Generic;

namespace FenreVo.Model.Library
{
    public class ArticleSection
    {
        public ArticleSection()
        {
            Articles = new List<TextArticle>();
        }

        public string SectionTitle { get; set; }

        public List<TextArticle> Articles { get; internal set; }
    }
}
