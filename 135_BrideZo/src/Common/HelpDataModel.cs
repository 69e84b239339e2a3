/*
 * Builds a fixed two-level tree of help text from localized resource strings. HelpCategory serves
 * both as a top-level category, with child HelpCategory topics in Items, and as a topic holding a
 * title and paragraphs. HelpDataSource keeps one static instance whose constructor fills four
 * categories. GetCategories returns that shared collection, and GetCategory returns the topics
 * under one of its entries.
 */
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using FenreVo.Common;
using System.Collections.ObjectModel;
using System.Runtime.Serialization.Json;

namespace BrideZo.Common {
    /// <summary>
    /// Generic group data model.
    /// </summary>
    public class HelpCategory : BindableBase{

        /// <summary>
        /// The setter goes through SetProperty on the base class, but both constructors write the
        /// field directly, so setting the title at construction raises nothing.
        /// </summary>
        public string Title {
            get {
                return _title;
            }

            set {
                SetProperty(ref _title, value);
            }
        }

        private string _title = string.Empty;

        /// <summary>
        /// Each read returns a new List copied from the stored array, so edits to the returned list
        /// never change the topic. It is null for entries built with the title-only constructor.
        /// </summary>
        public List<string> Paragraphs {
            get {
                if (_paragraphs != null) {
                    return _paragraphs.ToList<string>();
                }
                return null; 
            }
        }
        private string[] _paragraphs;

        /// <summary>
        /// The property cannot be replaced, but the collection can be added to, and bound lists see
        /// the additions. Topic entries leave it empty.
        /// </summary>
        public ObservableCollection<HelpCategory> Items {
            get {
                return this._items;
            }
        }

        private ObservableCollection<HelpCategory> _items = new ObservableCollection<HelpCategory>();

        /// <summary>
        /// Used for top-level categories: paragraphs stay null and topics are added through Items.
        /// A call with only a title picks this overload over the params one.
        /// </summary>
        public HelpCategory(string Title){
            _title = Title;
        }

        /// <summary>
        /// Used for topics; the paragraphs keep the order they are passed in, e.g. three strings
        /// give a Paragraphs list of three in that order.
        /// </summary>
        public HelpCategory(string Title, params string[] paragraphs) {
            _title = Title;
            _paragraphs = paragraphs;
        }
    }

    /// <summary>
    /// Creates a collection of groups and items
    /// </summary>
    public class HelpDataSource {

        /// <summary>
        /// Created during type initialization, before GetCategories or GetCategory first read it,
        /// so the resource strings are loaded and the tree is built at that point.
        /// </summary>
        private static HelpDataSource _helpDataSource = new HelpDataSource();

        public ObservableCollection<HelpCategory> Categories {
            get {
                return this._categories;
            }
        }

        /// <summary>
        /// Every call returns the same shared collection, so a change made by one caller is seen by
        /// all.
        /// </summary>
        public static ObservableCollection<HelpCategory> GetCategories() {
            return _helpDataSource.Categories;
        }

        /// <summary>
        /// Matching uses ==, and First throws InvalidOperationException when nothing matches, so
        /// the argument should be an entry taken from GetCategories.
        /// </summary>
        public static ObservableCollection<HelpCategory> GetCategory(HelpCategory category) {
            var matches = _helpDataSource.Categories.Where((Category) => Category == category);
            return matches.First<HelpCategory>().Items;
        }
        
        /// <summary>
        /// Instance field initializers run before the constructor body, so this collection already
        /// exists when the constructor adds to it.
        /// </summary>
        private ObservableCollection<HelpCategory> _categories = new ObservableCollection<HelpCategory>();

        /// <summary>
        /// Adds four categories in a fixed order that sets their display order: how-to with 12
        /// topics, reading list with 9, shop with 1 and troubleshooting with 6.
        /// </summary>
        public HelpDataSource(){

            // A title-only entry that serves as the parent for the topics added below it.
            HelpCategory how_to_category = new HelpCategory(BrideZo.Resources.Help.HOW_TO);
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_DELETE_HEADING,            BrideZo.Resources.Help.HOW_TO_DELETE_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_DOWNLOAD_HEADING,           BrideZo.Resources.Help.HOW_TO_DOWNLOAD_CONTENT_1, BrideZo.Resources.Help.HOW_TO_DOWNLOAD_CONTENT_2, BrideZo.Resources.Help.HOW_TO_DOWNLOAD_CONTENT_3));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_FIND_TOC_HEADING,          BrideZo.Resources.Help.HOW_TO_FIND_TOC_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_PIN_ISSUE_HEADING,          BrideZo.Resources.Help.HOW_TO_PIN_ISSUE_CONTENT_1, BrideZo.Resources.Help.HOW_TO_PIN_ISSUE_CONTENT_2));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_READ_ON_OTHER_DEVICES_HEADING, BrideZo.Resources.Help.HOW_TO_READ_ON_OTHER_DEVICES_CONTENT_1, BrideZo.Resources.Help.HOW_TO_READ_ON_OTHER_DEVICES_CONTENT_2));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_READ_PREVIOUS_YEARS_HEADING,BrideZo.Resources.Help.HOW_TO_READ_PREVIOUS_YEARS_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_READ_TEXT_HEADING,           BrideZo.Resources.Help.HOW_TO_READ_TEXT_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_RESTORE_HEADING,             BrideZo.Resources.Help.HOW_TO_RESTORE_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_TELL_IF_ISSUE_DOWNLOADED_HEADING, BrideZo.Resources.Help.HOW_TO_TELL_IF_ISSUE_DOWNLOADED_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_TURN_PAGES_HEADING,          BrideZo.Resources.Help.HOW_TO_TURN_PAGES_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_VIEW_SINGLE_DOUBLE_HEADING,  BrideZo.Resources.Help.HOW_TO_VIEW_SINGLE_DOUBLE_CONTENT_1));
            how_to_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.HOW_TO_ZOOM_HEADING,                BrideZo.Resources.Help.HOW_TO_ZOOM_CONTENT_1));
            // Each category is added only once all its topics are in place, but Items is
            // observable, so later additions would still show up in bound lists.
            Categories.Add(how_to_category);

            HelpCategory reading_list_category = new HelpCategory(BrideZo.Resources.Help.READING_LIST);
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_HOW_LONG_TO_DOWNLOAD_HEADING,   BrideZo.Resources.Help.READING_LIST_HOW_LONG_TO_DOWNLOAD_CONTENT_1,   BrideZo.Resources.Help.READING_LIST_HOW_LONG_TO_DOWNLOAD_CONTENT_2));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_MAGAZINES_I_DID_NOT_ORDER_HEADING,BrideZo.Resources.Help.READING_LIST_MAGAZINES_I_DID_NOT_ORDER_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_OPEN_TO_LIBRARY_HEADING,       BrideZo.Resources.Help.READING_LIST_OPEN_TO_LIBRARY_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_PRINT_VS_DIGITAL_SUBSCRIPTIONS_HEADING,BrideZo.Resources.Help.READING_LIST_PRINT_VS_DIGITAL_SUBSCRIPTIONS_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_VIEW_ISSUES_BY_DATE_HEADING,   BrideZo.Resources.Help.READING_LIST_VIEW_ISSUES_BY_DATE_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_VS_READ_HEADING,               BrideZo.Resources.Help.READING_LIST_VS_READ_CONTENT_1, BrideZo.Resources.Help.READING_LIST_VS_READ_CONTENT_2));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_WHAT_IT_IS_HEADING,             BrideZo.Resources.Help.READING_LIST_WHAT_IT_IS_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_WHY_IS_LIBRARY_DIFFERENT_HEADING,BrideZo.Resources.Help.READING_LIST_WHY_IS_LIBRARY_DIFFERENT_CONTENT_1));
            reading_list_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.READING_LIST_WHY_ONE_ARTICLE_HEADING,      BrideZo.Resources.Help.READING_LIST_WHY_ONE_ARTICLE_CONTENT_1));
            Categories.Add(reading_list_category);

            HelpCategory shop_category = new HelpCategory(BrideZo.Resources.Help.SHOP);
            shop_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.SHOP_BUY_PUBLICATION_HEADING, BrideZo.Resources.Help.SHOP_BUY_PUBLICATION_CONTENT_1));            
            Categories.Add(shop_category);

            HelpCategory troubleshooting_category = new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING);
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_CANNOT_FIND_NEW_ISSUE_HEADING, BrideZo.Resources.Help.TROUBLESHOOTING_CANNOT_FIND_NEW_ISSUE_CONTENT_1));
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_COMBINE_ACCOUNTS_HEADING,    BrideZo.Resources.Help.TROUBLESHOOTING_COMBINE_ACCOUNTS_CONTENT_1));
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_NEED_NEW_PASSWORD_HEADING,  BrideZo.Resources.Help.TROUBLESHOOTING_NEED_NEW_PASSWORD_CONTENT_1));
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_NO_TEXT_VERSION_HEADING,    BrideZo.Resources.Help.TROUBLESHOOTING_NO_TEXT_VERSION_CONTENT_1));
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_OTHER_PROBLEMS_HEADING,     BrideZo.Resources.Help.TROUBLESHOOTING_OTHER_PROBLEMS_CONTENT_1));
            troubleshooting_category.Items.Add(new HelpCategory(BrideZo.Resources.Help.TROUBLESHOOTING_PUB_MISSING_PAGES_HEADING, BrideZo.Resources.Help.TROUBLESHOOTING_PUB_MISSING_PAGES_CONTENT_1));
            Categories.Add(troubleshooting_category);
        }
    }
}
