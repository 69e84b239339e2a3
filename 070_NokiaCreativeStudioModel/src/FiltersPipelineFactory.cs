/*
 * Holds one shared FiltersPipeline bound to an image viewer. Create and Release must alternate.
 * Current is null before the first Create and after each Release.
 */
using System;
using ImageViewerD3D;
using Nokia.CreativeStudio.FiltersPipeline;

namespace Nokia.CreativeStudio.Model
{
    public class FiltersPipelineFactory
    {
        static Nokia.CreativeStudio.FiltersPipeline.FiltersPipeline _current;

        public static Nokia.CreativeStudio.FiltersPipeline.FiltersPipeline Current
        {
            get { return _current; }
        }

        public static void Create(ImageViewerControl imageViewer)
        {
            if(_current == null)
            {
                _current = new Nokia.CreativeStudio.FiltersPipeline.FiltersPipeline(imageViewer);
            }
            else
            {
                // A second Create without a Release in between throws instead of replacing the
                // existing pipeline.
                throw new Exception("FiltersPipeline was not released before create.");
            }      
        }

        /// <summary>
        /// Disposes the pipeline and clears it so Create can run again. When no pipeline is held,
        /// it does nothing.
        /// </summary>
        public static void Release()
        {
            if (_current != null)
            {
                _current.Dispose();
                _current = null;
            }
        }
    }
}
