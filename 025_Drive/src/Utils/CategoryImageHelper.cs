/*
 * Turns numeric place-category IDs into icon resource paths, then composes those icons into images
 * for list items and for map markers. GetCategoryIconUri searches one of two group tables, chosen
 * by icon kind and screen resolution, and builds a path under Assets/Images/MapCategories. IDs
 * found in no group get the address icon. GetListItemIconImageSource draws the icon over a list
 * background into a WriteableBitmap. GetMapIconPixels renders the icon onto a resolution-specific
 * pin and keeps the bytes that BitmapHelper.GetPngPixels returns. Both results are memoised in
 * static dictionaries keyed by icon path and flags, and ConvertNewToOldCategory maps string
 * category names onto the head IDs of the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using Drive.FrameworkExtensions;

namespace Drive.Utils
{
    /// <summary>
    /// Provides helping methods related to category images
    /// </summary>
    public static class CategoryImageHelper
    {
        /// <summary>
        /// Default category ID
        /// </summary>
        private const int defaultCategoryId = -1;

        #region Category groups

        /// <summary>
        /// Eat And Drink Category ID
        /// </summary>
        private const int EATDRINK_CATEGORY_ID = 22;

        /// <summary>
        /// Sights Museums Category ID
        /// </summary>
        private const int SIGHTSMUSEUMS_CATEGORY_ID = 14;

        /// <summary>
        /// Going Out Category ID
        /// </summary>
        private const int GOINGOUT_CATEGORY_ID = 3;

        /// <summary>
        /// Shopping Category ID
        /// </summary>
        private const int SHOPPING_CATEGORY_ID = 23;

        /// <summary>
        /// Leisure Category ID
        /// </summary>
        private const int LEISURE_CATEGORY_ID = 1;
        /// <summary>
        /// Transport Category ID
        /// </summary>
        private const int TRANSPORT_CATEGORY_ID = 0; 

        /// <summary>
        /// Actvities and Facility Category ID
        /// </summary>
        private const int FACILITY_CATEGORY_ID = 9;

        /// <summary>
        /// Accomodation Category ID
        /// </summary>
        private const int ACCOMODATION_CATEGORY_ID = 32;
        /// <summary>
        /// Business Services
        /// </summary>
        private const int BUSINESSSERVICES_CATEGORY_ID = 2;
        /// <summary>
        /// Natural Geographical 
        /// </summary>
        private const int NATURAL_GEOGRAPHICAL_CATEGORY_ID = 44;


        /// <summary>
        /// Eat and DRink Category Group
        /// </summary>
        private  static int[] eatDrinkCategories =
        {
            EATDRINK_CATEGORY_ID,33,61,62,63,64,65,66,67,68,69,70,71,72,73,74,75,76,
            77,78,79,80,81,82,83,84,85,86,87,88,89,90,91,92,93,94,95,96,97,98,99,
            100,101,102,103,179,199,238
        };
        /// <summary>
        /// Sights MUseums Category Group
        /// </summary>
        private static int[] sightsMuseumsCategories =
        {
            SIGHTSMUSEUMS_CATEGORY_ID,18,27,147,150,153,158,163,183,184,185,211,213
,236
        };
        /// <summary>
        /// Going OUt Category Group
        /// </summary>
        private static int[] goingoutCategories =
        {
            GOINGOUT_CATEGORY_ID,4,6,15,26,178,181,182,203,237
        };

        /// <summary>
        /// Shopping Category Group
        /// </summary>
        private static int[] shoppingCategories =
        {
            SHOPPING_CATEGORY_ID,24,49,60,119,142,143,189,190,191,192,193,194,195,196,197,198,205,225,233
        };
        /// <summary>
        /// Leisure Category Group
        /// </summary>
        private static int[] leisureCategories =
        {
            LEISURE_CATEGORY_ID,13,21,30,48,162,188,230
        };
        /// <summary>
        /// Transport Category Group
        /// </summary>
        private static int[] transportCategories =
        {
            TRANSPORT_CATEGORY_ID,35,41,43,42,57,58,59,216,235
        };
        /// <summary>
        /// Facilities Category Group
        /// </summary>

        private static int[] facilitiesCategories =
        {
            FACILITY_CATEGORY_ID,8,11,12,16,25,29,34,36,37,39,106,109,111,128,131,132,133,136,156,159,160,164,168,169,175,176,177,186,187,200,201,202,204,214,224,231
        };
        /// <summary>
        /// Accomodation Category Group
        /// </summary>
        private static int[] accomoditationCategories =
        {
            ACCOMODATION_CATEGORY_ID,38,170,171,172,173,174,234
        };
        /// <summary>
        /// Business Services Category Group
        /// </summary>
        private static int[] businessServicesCategories =
        {
            BUSINESSSERVICES_CATEGORY_ID,17,19,20,28,40,46,47,48,51,52,54,55,56,112,113,114,115,118,122,137,180,206,208,210,215,217,218,219,232
        };
        /// <summary>
        /// Natural Geography Category Group
        /// </summary>
        private static int[] naturalGeographicalCategories =
        {
            NATURAL_GEOGRAPHICAL_CATEGORY_ID,45,50,161,222,223,225,228
        };

        #endregion


        /// <summary>
        /// Dictionary containing the old and the new categories
        /// </summary>
        private static IDictionary<string, int> newCategoryToOld = new Dictionary<string, int>() {
            {"accommodation", ACCOMODATION_CATEGORY_ID},              
            {"hotel", ACCOMODATION_CATEGORY_ID},              
            {"motel", ACCOMODATION_CATEGORY_ID},              
            {"hostel", ACCOMODATION_CATEGORY_ID},              
            {"camping", ACCOMODATION_CATEGORY_ID},              
            {"business-services", BUSINESSSERVICES_CATEGORY_ID},      
            {"atm-bank-exchange", BUSINESSSERVICES_CATEGORY_ID},            
            {"police-emergency", BUSINESSSERVICES_CATEGORY_ID},             
            {"post-office", BUSINESSSERVICES_CATEGORY_ID},                  
            {"tourist-information", BUSINESSSERVICES_CATEGORY_ID},                 
            {"petrol-station", BUSINESSSERVICES_CATEGORY_ID},                     
            {"car-rental", BUSINESSSERVICES_CATEGORY_ID},                     
            {"car-dealer-repair", BUSINESSSERVICES_CATEGORY_ID},                  
            {"travel-agency", BUSINESSSERVICES_CATEGORY_ID},                  
            {"communication-media", BUSINESSSERVICES_CATEGORY_ID},                  
            {"business-industry", BUSINESSSERVICES_CATEGORY_ID},                      
            {"service", BUSINESSSERVICES_CATEGORY_ID},                    
            {"eat-drink", EATDRINK_CATEGORY_ID},                        
            {"restaurant", EATDRINK_CATEGORY_ID},                  
            {"snacks-fast-food", EATDRINK_CATEGORY_ID},                    
            {"bar-pub", EATDRINK_CATEGORY_ID},                      
            {"coffee-tea", EATDRINK_CATEGORY_ID},                  
            {"facilities", FACILITY_CATEGORY_ID},                      
            {"hospital-health-care-facility", FACILITY_CATEGORY_ID},  
            {"government-community-facility", FACILITY_CATEGORY_ID},  
            {"education-facility", FACILITY_CATEGORY_ID},             
            {"library", FACILITY_CATEGORY_ID},                        
            {"fair-convention-facility", FACILITY_CATEGORY_ID},       
            {"parking-facility", FACILITY_CATEGORY_ID},               
            {"toilet-rest-area", FACILITY_CATEGORY_ID},               
            {"sports-facility-venue", FACILITY_CATEGORY_ID},          
            {"facility", FACILITY_CATEGORY_ID},                       
            {"going-out", GOINGOUT_CATEGORY_ID},           
            {"dance-night-club", GOINGOUT_CATEGORY_ID},               
            {"cinema", GOINGOUT_CATEGORY_ID},                         
            {"theatre-music-culture", GOINGOUT_CATEGORY_ID},          
            {"casino", GOINGOUT_CATEGORY_ID},                         
            {"administrative-areas-buildings", defaultCategoryId},    
            {"administrative-region", defaultCategoryId},             
            {"city-town-village", defaultCategoryId},                 
            {"street-square", defaultCategoryId},                     
            {"outdoor-area-complex", defaultCategoryId},              
            {"building", defaultCategoryId},                          
            {"leisure-outdoor", LEISURE_CATEGORY_ID},                    
            {"recreation", LEISURE_CATEGORY_ID},                      
            {"amusement-holiday-park", LEISURE_CATEGORY_ID},          
            {"natural-geographical", NATURAL_GEOGRAPHICAL_CATEGORY_ID},            
            {"body-of-water", NATURAL_GEOGRAPHICAL_CATEGORY_ID},      
            {"mountain-hill", NATURAL_GEOGRAPHICAL_CATEGORY_ID},      
            {"undersea-feature", NATURAL_GEOGRAPHICAL_CATEGORY_ID},   
            {"forest-heath-vegetation", NATURAL_GEOGRAPHICAL_CATEGORY_ID},         
            {"shopping", SHOPPING_CATEGORY_ID},                         
            {"kiosk-convenience-store", SHOPPING_CATEGORY_ID},        
            {"mall", SHOPPING_CATEGORY_ID},                           
            {"department-store", SHOPPING_CATEGORY_ID},               
            {"food-drink", SHOPPING_CATEGORY_ID},                     
            {"bookshop", SHOPPING_CATEGORY_ID},                       
            {"pharmacy", SHOPPING_CATEGORY_ID},                       
            {"electronics-shop", SHOPPING_CATEGORY_ID},               
            {"hardware-house-garden-shop", SHOPPING_CATEGORY_ID},     
            {"clothing-accessories-shop", SHOPPING_CATEGORY_ID},      
            {"sport-outdoor-shop", SHOPPING_CATEGORY_ID},             
            {"shop", SHOPPING_CATEGORY_ID},                           
            {"sights-museums", SIGHTSMUSEUMS_CATEGORY_ID},             
            {"landmark-attraction", SIGHTSMUSEUMS_CATEGORY_ID},       
            {"museum", SIGHTSMUSEUMS_CATEGORY_ID},                    
            {"religious-place", SIGHTSMUSEUMS_CATEGORY_ID},           
            {"transport", TRANSPORT_CATEGORY_ID},                      
            {"airport", TRANSPORT_CATEGORY_ID},                       
            {"railway-station", TRANSPORT_CATEGORY_ID},               
            {"public-transport", TRANSPORT_CATEGORY_ID},              
            {"ferry-terminal", TRANSPORT_CATEGORY_ID},                   
            {"taxi-stand", TRANSPORT_CATEGORY_ID},
        };

        /// <summary>
        /// Cached images
        /// </summary>
        private static Dictionary<string, byte[]> mapPixelsCache = new Dictionary<string, byte[]>();

        /// <summary>
        /// Cached images
        /// </summary>
        private static Dictionary<string, ImageSource> listImageCache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Category groups for standard screen resolutions
        /// </summary>
        private static Dictionary<string, int[]> MapCategories = new Dictionary<string, int[]>() 
            {
                {"eatDrink", eatDrinkCategories},
                {"goingOut", goingoutCategories},
                {"sights", sightsMuseumsCategories},
                {"transport", transportCategories},
                {"accomm", accomoditationCategories},
                {"shopping", shoppingCategories},
                {"business", businessServicesCategories},
                {"facilities", facilitiesCategories},
                {"leisure", leisureCategories},
                {"nature", naturalGeographicalCategories}
            };

        /// <summary>
        /// Category groups for FullHD resolution
        /// </summary>
        private static Dictionary<string, int[]> MapCategoriesHiRes = new Dictionary<string, int[]>() 
            {
                {"03_eatDrink", eatDrinkCategories},
                {"05_goingOut", goingoutCategories},
                {"38_attraction", sightsMuseumsCategories},
                {"11_publicTransport", transportCategories},
                {"01_accomm", accomoditationCategories},
                {"09_shopping", shoppingCategories},
                {"02_business", businessServicesCategories},
                {"04_facilities", facilitiesCategories},
                {"07_leisure", leisureCategories},
                {"08_nature", naturalGeographicalCategories}
            };

        /// <summary>
        /// Computes anchor point for the category image
        /// </summary>
        /// <returns>anchor point</returns>
        public static Windows.Foundation.Point GetAnchorPoint()
        {
            // The resource value is a System.Windows.Point whose X and Y are placed into a new
            // Windows.Foundation.Point for the caller. WVGA and HD1080p each have their own
            // resource key, and WXGA and every other resolution value fall through to the _WXGA
            // key.
            Point anchorPoint;

            switch (ScreenResolutionHelper.CurrentResolution)
            {
                case ScreenResolution.WVGA:
                    anchorPoint = AppResources.Get<Point>("UI_MapCategoryIconAnchorPoint");
                    break;
                case ScreenResolution.HD1080p:
                    anchorPoint = AppResources.Get<Point>("UI_MapCategoryIconAnchorPoint_1080p");
                    break;
                case ScreenResolution.WXGA:
                default:
                    anchorPoint = AppResources.Get<Point>("UI_MapCategoryIconAnchorPoint_WXGA");
                    break;
            }            

            return new Windows.Foundation.Point(anchorPoint.X, anchorPoint.Y);
        }
        /// <summary>
        /// Computes the internal margin for the category image
        /// </summary>
        /// <returns>the margin</returns>
        public static System.Windows.Point GetInternalOffset()
        {
            // Chooses the resource key by resolution in the same way as GetAnchorPoint, but
            // returns the System.Windows.Point unchanged. CreateMapIconPixels uses it as the
            // translation that places the category icon inside the pin.
            Point internalOffset;

            switch (ScreenResolutionHelper.CurrentResolution)
            {
                case ScreenResolution.WVGA:
                    internalOffset = AppResources.Get<Point>("UI_MapCategoryInternalOffset");
                    break;
                case ScreenResolution.HD1080p:
                    internalOffset = AppResources.Get<Point>("UI_MapCategoryInternalOffset_1080p");
                    break;
                case ScreenResolution.WXGA:
                default:
                    internalOffset = AppResources.Get<Point>("UI_MapCategoryInternalOffset_WXGA");
                    break;
            }
            return internalOffset;
        }
        /// <summary>
        /// Computes the imagesource for the category list item
        /// </summary>
        /// <param name="categoryId">the category</param>
        /// <param name="isFavorite">check if the category is favorite</param>
        /// <returns>the image source</returns>
        public static ImageSource GetListItemIconImageSource(int categoryId, bool isFavorite)
        {
            // Passing isMapIcon false always selects the numbered group names, and ignore1080p
            // keeps the _59px suffix out. So category 61 resolves to
            // Assets/Images/MapCategories/03_eatDrink.png on every resolution.
            string catImageUri = GetCategoryIconUri(categoryId, false, true);
            // The background is either list_bg_category.png or list_bg_category_fav.png and
            // carries no resolution suffix.
            string baloonUri = "Assets/Images/MapCategories/list_bg_category" + ((isFavorite) ? "_fav" : string.Empty) + ".png";
            // The key is the icon path followed by "True" or "False", so all categories in one
            // group share one cached image per favourite flag. For example, favourite IDs 22 and
            // 61 both use the key ending 03_eatDrink.pngTrue.
            string key = catImageUri + isFavorite.ToString();

            if (listImageCache.ContainsKey(key))
            {
                return listImageCache[key];
            }

            // The background is added to the canvas before the icon so that the icon is drawn on
            // top of it. The icon's margin of 49 by 39 positions it inside the background.
            var baloon = new Image() { Source = GetImageFromResource(baloonUri), };
            var icon = new Image() { Source = GetImageFromResource(catImageUri), Margin = new System.Windows.Thickness(49, 39, 0, 0) };
            var element = new Canvas();
            element.Children.Add(baloon);
            element.Children.Add(icon);
            // The canvas is never placed in the visual tree. It is rendered once into the bitmap
            // with no transform, and only that bitmap is cached and returned. Nothing in this
            // class removes entries from either cache.
            var image = new WriteableBitmap(element, null);

            listImageCache[key] = image;
            return image;
        }
        /// <summary>
        /// Computes the pixel array of the category map maker
        /// </summary>
        /// <param name="categoryId">the category</param>
        /// <param name="isFavorite">check if the category is favorite</param>
        /// <param name="isSelected">check if the category is selected</param>
        /// <returns>the generated pixel array</returns>
        public static byte[] GetMapIconPixels(int categoryId, bool isFavorite, bool isSelected = false)
        {
            // The key combines the map-icon path, which depends on the resolution at call time,
            // with both flags. For example, a selected, non-favourite eat-and-drink marker has the
            // key Assets/Images/MapCategories/map_eatDrink.pngFalseTrue when the map_ prefix
            // applies and no _59px suffix is added.
            string key = GetCategoryIconUri(categoryId, true) + isFavorite.ToString() + isSelected.ToString();
            byte[] bytes;

            // On a miss the marker is rendered once and stored. Every later call with the same key
            // returns that same array instance, so a change made to it by a caller is seen by all
            // later callers.
            if (!mapPixelsCache.TryGetValue(key, out bytes))
            {
                bytes = CreateMapIconPixels(categoryId, isFavorite, isSelected);
                mapPixelsCache[key] = bytes;
            }

            return bytes;
        }
        /// <summary>
        /// Returns the uri for the category image
        /// </summary>
        /// <param name="categoryId">the category</param>
        /// <param name="isMapIcon">check if the image is a map icon</param>
        /// <param name="ignore1080p">ignore fullhd</param>
        /// <returns>the uri</returns>
        private static string GetCategoryIconUri(int categoryId, bool isMapIcon, bool ignore1080p = false)
        {
            const string uriPartTemplate = "Assets/Images/MapCategories/{0}{1}{2}.png";
            // Only map icons on WVGA or QHD use the short table with the map_ prefix. List icons,
            // and map icons on any other resolution, use the numbered names with no prefix. For
            // example, a map icon for ID 14 gives 38_attraction on WXGA and map_sights on WVGA.
            var isListIconOrHiRes = !isMapIcon || !(ScreenResolutionHelper.IsWvga || ScreenResolutionHelper.IsQHD);
            string mapPrefix = isListIconOrHiRes ? string.Empty : "map_";
            // _59px is appended only on 1080p, and only when the caller does not ask to ignore it.
            // With neither IsWvga nor IsQHD set, a 1080p map icon for ID 3 becomes
            // Assets/Images/MapCategories/05_goingOut_59px.png.
            string hiResSuffix = ScreenResolutionHelper.Is1080p && !ignore1080p ? "_59px" : string.Empty;

            // Set category 'other'
            string catdisplayName = string.Format(uriPartTemplate, mapPrefix, isListIconOrHiRes ? "12_address" : "address", hiResSuffix);

            // IDs at or above 9000000 are reduced by that amount before the lookup, so 9000022 is
            // matched as 22. Smaller IDs, including the -1 default, are looked up unchanged, and
            // -1 matches no group, so it keeps the address icon.
            if (categoryId >= 9000000)
            {
                categoryId -= 9000000;
            }

            var cat = isListIconOrHiRes ? MapCategoriesHiRes : MapCategories;
            // Dictionary enumeration order is not guaranteed. An ID listed in two groups, such as
            // 225 in both shopping and nature, may resolve to either group.
            foreach (var cur in cat)
            {
                // Array.IndexOf scans each group linearly. The first group that contains the ID
                // replaces the address default, and the loop then stops.
                if (Array.IndexOf(cur.Value, categoryId) != -1)
                {
                    // For example, ID 33 gives 03_eatDrink for a list icon and map_eatDrink for a
                    // map icon on WVGA.
                    catdisplayName = string.Format(uriPartTemplate, mapPrefix, cur.Key, hiResSuffix);
                    break;
                }
            }

            return catdisplayName;
        }
        /// <summary>
        /// Creates a bitmap image from an image at the given resource
        /// </summary>
        /// <param name="path">resource path</param>
        /// <returns>generated image</returns>
        private static BitmapImage GetImageFromResource(string path)
        {
            // RelativeOrAbsolute accepts the relative Assets/... paths built in this class. A new
            // BitmapImage is decoded from the resource stream on every call, and caching happens
            // only in the two public image methods.
            var resPath = new Uri(path, UriKind.RelativeOrAbsolute);
            var imageResourceInfo = Application.GetResourceStream(resPath);

            BitmapImage image = new BitmapImage();
            image.SetSource(imageResourceInfo.Stream);
            return image;
        }
        /// <summary>
        /// Extract ImagsSource of current category icon
        /// </summary>
        /// <param name="categoryId">index of category</param>
        /// <returns>ImageSource</returns>
        private static BitmapImage GetCategoryImageSource(int categoryId)
        {
            // Always requests the map-icon variant, so the path follows the same resolution rules
            // as the cache key in GetMapIconPixels.
            var uri = GetCategoryIconUri(categoryId, true);
            BitmapImage categoryImageSource = GetImageFromResource(uri);

            return categoryImageSource;
        }
        /// <summary>
        /// Creates the image source for the baloon
        /// </summary>
        /// <param name="isFavorite">check if the markers should be marked as favorite</param>
        /// <param name="isSelected">check if it should be marked as selected</param>
        /// <returns>the generated image</returns>
        private static BitmapImage GetBaloonImageSource(bool isFavorite, bool isSelected)
        {
            // The pin file name combines colour, favourite flag and resolution. A selected,
            // non-favourite pin on 1080p gives map_pin_black_1080p.png, and a favourite,
            // unselected pin on WVGA gives map_pin_blue_fav_WVGA.png. Resolutions not listed use
            // the _WXGA file.
            string uri = "Assets/Images/MapCategories/map_pin_{0}{1}{2}.png";
            string typeName = isSelected ? "black" : "blue";
            string favoriteSuffix = isFavorite ? "_fav" : String.Empty;
            string resSuffix;

            switch (ScreenResolutionHelper.CurrentResolution)
            {
                case ScreenResolution.WVGA:
                    resSuffix = "_WVGA";
                    break;
                case ScreenResolution.HD1080p:
                    resSuffix = "_1080p";
                    break;
                case ScreenResolution.WXGA:
                default:
                    resSuffix = "_WXGA";
                    break;
            }
            string annotationUri = string.Format(uri, typeName, favoriteSuffix, resSuffix);
            BitmapImage annontationImageSource = GetImageFromResource(annotationUri);

            return annontationImageSource;
        }

        /// <summary>
        /// Creates the map maker icon
        /// </summary>
        /// <param name="categoryId">the category</param>
        /// <param name="isFavorite">check if it is favorite category</param>
        /// <param name="isSelected">check if it is selected</param>
        /// <returns>bytes of png map iamge</returns>
        private static byte[] CreateMapIconPixels(int categoryId, bool isFavorite, bool isSelected)
        {
            var catmageSource = GetCategoryImageSource(categoryId);
            var anonatationImageSource = GetBaloonImageSource(isFavorite, isSelected);

            // The output is sized to the pin image, so any part of the category icon that the
            // offset pushes past the pin's edges is cut off.
            WriteableBitmap output = new WriteableBitmap(anonatationImageSource.PixelWidth, anonatationImageSource.PixelHeight);

            var offsetPoint = GetInternalOffset();
            TranslateTransform catMoveTransform = new TranslateTransform { X = offsetPoint.X, Y = offsetPoint.Y };

            // The pin is rendered first and the translated icon second so that the icon lies over
            // the pin. Invalidate is needed for the rendered content to reach the bitmap's pixels
            // before they are read.
            output.Render(new Image() { Source = anonatationImageSource }, null);
            output.Render(new Image() { Source = catmageSource }, catMoveTransform);
            output.Invalidate();

            // The result of BitmapHelper.GetPngPixels for the composed bitmap is the array that
            // GetMapIconPixels caches.
            return BitmapHelper.GetPngPixels(output);
        }
        /// <summary>
        /// Converts a category Uri to an integer
        /// </summary>
        /// <param name="categoryIdString">the uri</param>
        /// <returns>the integer</returns>
        public static int ConvertNewToOldCategory(this string categoryIdString)
        {
            // Works as an extension method on string. Null, empty or unknown names give -1, and
            // the lookup uses the dictionary's default case-sensitive comparison, so "Hotel" also
            // gives -1. Known names map to the head ID of a group, for example "bar-pub" gives 22.
            // Area names such as "street-square" also map to -1, which GetCategoryIconUri shows as
            // the address icon.
            int categoryId = defaultCategoryId;

            int found;
            if (!string.IsNullOrEmpty(categoryIdString) && newCategoryToOld.TryGetValue(categoryIdString, out found))
            {
                categoryId = found;
            }

            return categoryId;
        }
    }
}
