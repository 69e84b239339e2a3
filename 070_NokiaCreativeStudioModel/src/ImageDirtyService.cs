/*
 * Tracks whether the current editing context has changed since a snapshot. Reset stores the
 * factory and copies the context's image adjustment parameters and region of interest. IsDirty
 * compares the live context against those copies and throws if Reset has not yet supplied a
 * factory.
 */
using System;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    public class ImageDirtyService
    {
        EditingContextFactory _ctxFactory;
        ImageAdjustParams _imageParams;
        SinglePhotoViewerUserControl.RegionOfInterest _regionOfInterest;

        public bool IsDirty()
        {
            if (_ctxFactory == null)
                throw new NullReferenceException("ContextFactory member null, Call Reset before using this method");

            IEditingContext ctx = _ctxFactory.CurrentContext;            
            // If exactly one of the snapshot and the live context is null, the state counts as
            // dirty; if both are null, it counts as clean.
            if (_imageParams == null || ctx == null)
                return (_imageParams == null) != (ctx == null);
            return !_imageParams.Equals(ctx.ImageAdjust) || !_regionOfInterest.Equals(ctx.CurrentRegionOfInterest);
        }

        public void Reset(EditingContextFactory ctxFactory)
        {
            _ctxFactory = ctxFactory;
            // A null current context stores null snapshots, so a later IsDirty reports dirty as
            // soon as a context appears.
            IEditingContext ctx = ctxFactory.CurrentContext;
            if (ctx != null)
            {
                _imageParams = ctx.ImageAdjust.Clone();
                _regionOfInterest = ctx.CurrentRegionOfInterest.Clone();
            }
            else
            {
                _imageParams = null;
                _regionOfInterest = null;
            }
        }
    }
}
