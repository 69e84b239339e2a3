using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using HtmlAgilityPack;

namespace BrideZo.Common
{
    // Generates a list of content strings and their text tags/class, in the order they appear in the html doc
    //  goal is to reconvert this into a list of structured TextBlocks, preserving formatting


    public class HtmlToText
    {
        /// <summary>
        /// Holds the text of the block being built. It is flushed into strings when the next block
        /// element opens, and once more after the walk.
        /// </summary>
        private TextWriter outText;
        /// <summary>
        /// Only the first div with class "deck" becomes a block. Each later deck div sets
        /// skippingDeck, which drops text nodes up to and including the first non-blank one.
        /// </summary>
        private bool alreadyGotDeck = false;
        private bool skippingDeck = false;
        /// <summary>
        /// strings, tags and classes are parallel lists joined by index. A block's tag and class
        /// are added when it opens, but its text only when the next block opens, blank text too,
        /// so each block keeps its own tag. The lists are never cleared, so a second call on this
        /// instance repeats earlier entries.
        /// </summary>
        private List<string> strings = new List<string>();
        private List<string> tags = new List<string>();
        private List<string> classes = new List<string>();
        private List<ConvertedTextBlock> blocks = new List<ConvertedTextBlock>();
        private ObservableCollection<ConvertedTextBlock> blocksCollection = new ObservableCollection<ConvertedTextBlock>();

        public HtmlToText()
        { }

        //takes html and generates the block list
        public List<ConvertedTextBlock> ConvertHtmlToStringList(string html)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            outText = new StringWriter();

            // The last block's text is still in outText after the walk. It is added even when
            // blank, so strings always gains at least one entry.
            ConvertToList(doc.DocumentNode, strings);
            outText.Flush();

            strings.Add(outText.ToString());

            blocks = new List<ConvertedTextBlock>();
            // Text before the first block element (or in a document without one) is the one string
            // more than tags: it comes first and has no tag or class.
            int untagged = Math.Max(0, strings.Count - tags.Count);
            for (int i = 0; i < strings.Count; i++)
            {
                blocks.Add(new ConvertedTextBlock { text = strings[i], tag = i < untagged ? "" : tags[i - untagged], classname = i < untagged ? "" : classes[i - untagged] });
            }
            return blocks;
        }

        //takes html and generates the block list as an ObservableCollection
        public ObservableCollection<ConvertedTextBlock> ConvertHtmlToStringCollection(string html)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            outText = new StringWriter();

            ConvertToList(doc.DocumentNode, strings);
            outText.Flush();

            strings.Add(outText.ToString());

            // blocksCollection is a field, so repeat calls append to the same collection they
            // returned before. Untagged text before the first block comes first, as above.
            int untagged = Math.Max(0, strings.Count - tags.Count);
            for (int i = 0; i < strings.Count; i++)
            {
                blocksCollection.Add(new ConvertedTextBlock { text = strings[i], tag = i < untagged ? "" : tags[i - untagged], classname = i < untagged ? "" : classes[i - untagged] });
            }
            return blocksCollection;
        }

        public void ConvertToList(HtmlNode node, List<string> strings)
        {
            String gclass;
            switch (node.NodeType)
            {
                case HtmlNodeType.Comment:
                    // don't output comments
                    break;

                case HtmlNodeType.Document:
                    ConvertContentToList(node, strings);
                    break;

                case HtmlNodeType.Text:
                    // Tested before the script/style check, so the skipped text can sit under any
                    // parent.
                    if (skippingDeck)
                    {
                        string text = ((HtmlTextNode)node).Text;
                        if (!text.Trim().Equals(""))
                        {
                            skippingDeck = false;
                        }
                        break;
                    }

                    // script and style must not be output
                    string parentName = node.ParentNode.Name;
                    if (parentName == "script" || parentName == "style")
                        break;

                    // get text
                    string html = ((HtmlTextNode)node).Text;

                    // is it in fact a special closing node output as text?
                    if (HtmlNode.IsOverlappedClosingElement(html))
                        break;

                    // check the text is meaningful and not a bunch of empty whitespaces
                    if (html.Trim().Length > 0)
                    {
                        outText.Write(HtmlEntity.DeEntitize(html));
                    }
                    break;

                case HtmlNodeType.Element:
                    gclass = "";
                    switch (node.Name)
                    {
                        case "p":
                            tags.Add("p");
                            // A p prefers class and falls back to prism:class; headings read only
                            // class.
                            if(node.Attributes.Contains("class"))
                            {
                               gclass = node.Attributes["class"].Value;
                            }
                            else if(node.Attributes.Contains("prism:class"))
                            {
                                gclass = node.Attributes["prism:class"].Value;
                            }
                            classes.Add(gclass);
                            // The text so far belongs to the previous block, so it is moved out
                            // before this element's children write, even when blank. Blank text
                            // before the first block stays in the writer and carries into it.
                            if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                            {
                                strings.Add(outText.ToString());
                                outText.Close();
                                outText = new StringWriter();
                            }
                            break;

                        case "div":
                            // Only the exact class value "deck" counts; a value such as "deck
                            // lead" is treated like any other div.
                            if (!(node.Attributes.Contains("class") && node.Attributes["class"].Value.Equals("deck")))
                                break;
                            
                            if (!alreadyGotDeck)
                            {
                                tags.Add("div");
                                // Always true here, so the class stored for the deck block is
                                // "deck".
                                if (node.Attributes.Contains("class"))
                                {
                                    gclass = node.Attributes["class"].Value;
                                }
                                classes.Add(gclass);
                                if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                                {
                                    strings.Add(outText.ToString());
                                    outText.Close();
                                    outText = new StringWriter();
                                }
                                alreadyGotDeck = true;
                            }
                            else
                            {
                                skippingDeck = true;
                            }
                            break;

                        case "h1":
                            tags.Add("h1");
                            if (node.Attributes.Contains("class"))
                            {
                                gclass = node.Attributes["class"].Value;
                            }
                            classes.Add(gclass);
                            if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                            {
                                strings.Add(outText.ToString());
                                outText.Close();
                                outText = new StringWriter();
                            }
                            break;

                        case "h2":
                            tags.Add("h2");
                            if (node.Attributes.Contains("class"))
                            {
                                gclass = node.Attributes["class"].Value;
                            }
                            classes.Add(gclass);
                            if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                            {
                                strings.Add(outText.ToString());
                                outText.Close();
                                outText = new StringWriter();
                            }
                            break;

                        case "h3":
                            tags.Add("h3");
                            if (node.Attributes.Contains("class"))
                            {
                                gclass = node.Attributes["class"].Value;
                            }
                            classes.Add(gclass);
                            if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                            {
                                strings.Add(outText.ToString());
                                outText.Close();
                                outText = new StringWriter();
                            }
                            break;

                        case "h4":
                            tags.Add("h4");
                            if (node.Attributes.Contains("class"))
                            {
                                gclass = node.Attributes["class"].Value;
                            }
                            classes.Add(gclass);
                            if (tags.Count > 1 || !String.IsNullOrWhiteSpace(outText.ToString()))
                            {
                                strings.Add(outText.ToString());
                                outText.Close();
                                outText = new StringWriter();
                            }
                            break;

                        //other elements add no block of their own
                    }

                    // Elements not listed above, such as span or a, still recurse, so their text
                    // joins the current block.
                    if (node.HasChildNodes)
                    {
                        ConvertContentToList(node, strings);
                    }
                    break;
            }
        }

        private void ConvertContentToList(HtmlNode node, List<string> strings)
        {
            foreach (HtmlNode subnode in node.ChildNodes)
            {
                ConvertToList(subnode, strings);
            }
        }
    }
}
