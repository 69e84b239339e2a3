/*
 * Picks a template for each feed entry by its type, its thumbnails and its position in the parent
 * collection. That collection comes from the attached ParentDataContext property, which is read
 * when the content changes and must hold an IEnumerable of Videos.
 */
using System;
using System.Windows;
using Valraria.View.Common;
using Valraria.Model.DataContracts;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.View.Main.Controls
{
    public class MyFeedDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Attached property holding the full feed list, so one entry can find its own position;
        /// the change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty ParentDataContextProperty =
            DependencyProperty.RegisterAttached("ParentDataContext", typeof(object), typeof(MyFeedDataTemplateSelector), new PropertyMetadata(null, OnParentDataContextChanged));
        public static object GetParentDataContext(DependencyObject d) { return d.GetValue(ParentDataContextProperty); }
        public static void SetParentDataContext(DependencyObject d, object value) { d.SetValue(ParentDataContextProperty, value); }
        private static void OnParentDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }


        public DataTemplate EmptyTemplate { get; set; }

        public DataTemplate FeaturedFeedTemplate { get; set; }

        public DataTemplate FeedListTemplate { get; set; }

        public DataTemplate ErrorDefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var ret = item as Videos;
            // Cast and copied to a list on each selection; a null or wrongly typed value throws
            // here.
            var parent = ((IEnumerable<Videos>)GetParentDataContext(this)).ToList();

            // A Videos entry with at least one thumbnail: index 0 gets the featured template and
            // the rest the list template, e.g. with three entries, 0 is featured while 1 and 2 are
            // list items. IndexOf matches by Equals. Anything else falls through to the error
            // template.
            if (ret != null && ret.Thumbnails.Any())
            {
                if (parent.IndexOf(ret) == 0)
                    return FeaturedFeedTemplate;
                else
                    return FeedListTemplate;
            }

            return ErrorDefaultTemplate;
        }
    }
}
