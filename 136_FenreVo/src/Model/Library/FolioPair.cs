/*
 * Holds a two-page spread of an issue: folio names and Page objects for the left and right sides,
 * plus four progress flags set through BindableBase's SetProperty. SwitchPages builds a
 * single-page pair from the right side of another pair.
 */
using System;
using FenreVo.Common;

namespace FenreVo.Model.Library
{
    public class FolioPair : BindableBase
    {
        internal String LeftFolio { get; set; }

        internal String RightFolio { get; set; }

        public Page LeftPage { get; set; }

        public Page RightPage { get; set; }

        /// <summary>
        /// All four progress flags start true, so a new pair reports progress until a caller clears
        /// them.
        /// </summary>
        private bool _leftThumbnailShowProgress = true;
        public bool LeftThumbnailShowProgress
        {
            get { return _leftThumbnailShowProgress; }
            set { SetProperty(ref _leftThumbnailShowProgress, value); }
        }

        private bool _rightThumbnailShowProgress = true;
        public bool RightThumbnailShowProgress
        {
            get { return _rightThumbnailShowProgress; }
            set { SetProperty(ref _rightThumbnailShowProgress, value); }
        }

        private bool _leftPageShowProgress = true;
        public bool LeftPageShowProgress
        {
            get { return _leftPageShowProgress; }
            set { SetProperty(ref _leftPageShowProgress, value); }
        }

        private bool _rightPageShowProgress = true;
        public bool RightPageShowProgress
        {
            get { return _rightPageShowProgress; }
            set { SetProperty(ref _rightPageShowProgress, value); }
        }
        
        public Issue Issue { get; set; }

        ~FolioPair()
        {
            LeftFolio = null;
            RightFolio = null;
            LeftPage = null;
            RightPage = null;

            LeftThumbnailShowProgress = true;
            RightThumbnailShowProgress = true;
            LeftPageShowProgress = true;
            RightPageShowProgress = true;

            Issue = null;
        }

        /// <summary>
        /// Moves the right page, folio and page-progress flag of fp to the left side of a new pair
        /// and keeps its Issue. The right side is left empty, with RightPageShowProgress false. The
        /// thumbnail flags are not copied and keep their default of true. The original fp is not
        /// modified, and a null fp throws.
        /// </summary>
        public static FolioPair SwitchPages(FolioPair fp)
        {
            return new FolioPair()
            {
                LeftPage = fp.RightPage,
                LeftFolio = fp.RightFolio,
                LeftPageShowProgress = fp.RightPageShowProgress,
                Issue = fp.Issue,
                RightPage = null,
                RightFolio = null,
                RightPageShowProgress = false
            };
        }
    }
}
