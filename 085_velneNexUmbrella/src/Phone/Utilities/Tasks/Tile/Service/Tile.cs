/*
 * Holds the persisted state of one live tile as a LINQ to SQL row and converts it to the phone's
 * StandardTileData for the shell. Only members marked Column are stored; visibility, the pending
 * show or hide action and the model context live on the object alone.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Tasks.Tile;
using Microsoft.Phone.Shell;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
    [Table]
    public class Tile : ITile
    {
        /// <summary>
        /// Convert to CLR Live Tile Data
        /// </summary>
        public static implicit operator StandardTileData(Tile data)
        {
            // Background URIs are created only when the path HasValue(), and are otherwise left
            // null; relative and absolute paths such as isostore: URIs both parse.
            return new StandardTileData
                       {
                           Title = data.FrontTitle,
                           Count = data.FrontCount,
                           BackgroundImage = data.FrontBackground.HasValue() ? new Uri(data.FrontBackground, UriKind.RelativeOrAbsolute) : null,
                           BackTitle = data.BackTitle,
                           BackContent = data.BackContent,
                           BackBackgroundImage = data.BackBackground.HasValue() ? new Uri(data.BackBackground, UriKind.RelativeOrAbsolute) : null
                       };
        }

        [Obsolete("For SQL storage only. Do not use!")]
        public Tile()
        {
        }

        public Tile(string name, Uri navigationUri)
            : this(name, navigationUri.OriginalString)
        {}

        // Back Compat
        public Tile(string name, string navigationUrl)
        {
            Name = name;
            NavigationUrl = navigationUrl;
            // New tiles start visible; the model updater skips tiles that are not visible.
            IsVisible = true;
        }

        /// <summary>
        /// The name is the primary key and is supplied by the caller, not generated by the
        /// database.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false, IsDbGenerated = false)]
        public string Name { get; private set; }

        [Column]
        public string Type { get; set; }

        [Column]
        public string NavigationUrl { get; private set; }

        public bool IsVisible { get; set; }

        public TileAction ShowAction { get; set; }

        public object ModelContext { get; set; }

        #region Front Tile

        [Column]
        public string FrontTitle { get; set; }

        [Column]
        public int? FrontCount { get; set; }

        [Column]
        public string FrontBackground { get; set; }

        #endregion

        #region Back Tile

        [Column]
        public string BackTitle { get; set; }

        [Column]
        public string BackContent { get; set; }

        [Column]
        public string BackBackground { get; set; }

        #endregion

        /// <summary>
        /// Only records the requested action in ShowAction, which is not stored in the database.
        /// </summary>
        public void Show()
        {
            ShowAction = TileAction.Add;
        }
        public void Hide()
        {
            ShowAction = TileAction.Remove;
        }
    }
}
