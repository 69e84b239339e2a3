/*
 * Maps the current screen resolution to a relative Uri for one of four resolution-specific images,
 * one property per image. Each getter reads ResolutionHelper.CurrentResolution when it is called,
 * so nothing is cached and a change in resolution is picked up on the next read. Every getter
 * handles only HD720p, WXGA and WVGA.
 */
using System;

//Chooses images for the various resolutions

namespace BrideZo.Common
{
    public class MultiResImageChooser
    {
        public MultiResImageChooser()
        { }

        /// <summary>
        /// For example, on a WXGA screen this returns Assets/background.screen-WXGA.jpg, built as a
        /// relative Uri.
        /// </summary>
        public Uri BestResolutionBackgroundImage
        {
            get
            {
                switch (ResolutionHelper.CurrentResolution)
                {
                    case Resolutions.HD720p:
                        return new Uri("Assets/background.screen-720p.jpg", UriKind.Relative);
                    case Resolutions.WXGA:
                        return new Uri("Assets/background.screen-WXGA.jpg", UriKind.Relative);
                    case Resolutions.WVGA:
                        return new Uri("Assets/background.screen-WVGA.jpg", UriKind.Relative);
                    default:
                        // There is no fallback image: any other resolution value throws, so a new
                        // Resolutions member needs a case added in all four getters.
                        throw new InvalidOperationException("Unknown resolution type");
                }
            }
        }

        public Uri BestResolutionHeaderImage
        {
            get
            {
                switch (ResolutionHelper.CurrentResolution)
                {
                    case Resolutions.HD720p:
                        return new Uri("Assets/talnono_logo.screen-720p.png", UriKind.Relative);
                    case Resolutions.WXGA:
                        return new Uri("Assets/talnono_logo.screen-WXGA.png", UriKind.Relative);
                    case Resolutions.WVGA:
                        return new Uri("Assets/talnono_logo.screen-WVGA.png", UriKind.Relative);
                    default:
                        throw new InvalidOperationException("Unknown resolution type");
                }
            }
        }

        /// <summary>
        /// The resolution name sits before the extension in every file name, matching the pattern
        /// used by the other three properties.
        /// </summary>
        public Uri BestResolutionLoadingImage
        {
            get
            {
                switch (ResolutionHelper.CurrentResolution)
                {
                    case Resolutions.HD720p:
                        // Unlike the other properties, these paths carry no Assets/ folder.
                        return new Uri("SplashScreenImage.screen-720p.jpg", UriKind.Relative);
                    case Resolutions.WXGA:
                        return new Uri("SplashScreenImage.screen-WXGA.jpg", UriKind.Relative);
                    case Resolutions.WVGA:
                        return new Uri("SplashScreenImage.screen-WVGA.jpg", UriKind.Relative);
                    default:
                        throw new InvalidOperationException("Unknown resolution type");
                }
            }
        }

        public Uri BestResolutionNokiaPromoImage
        {
            get
            {
                switch (ResolutionHelper.CurrentResolution)
                {
                    case Resolutions.HD720p:
                        // Only these paths start with a slash; the background and header paths do
                        // not, so changing one style to the other can change where the image is
                        // looked up.
                        return new Uri("/Assets/talnono_nokia_promo.screen-720p.jpg", UriKind.Relative);
                    case Resolutions.WXGA:
                        return new Uri("/Assets/talnono_nokia_promo.screen-WXGA.jpg", UriKind.Relative);
                    case Resolutions.WVGA:
                        return new Uri("/Assets/talnono_nokia_promo.screen-WVGA.jpg", UriKind.Relative);
                    default:
                        throw new InvalidOperationException("Unknown resolution type");
                }
            }
        }
    }
}
