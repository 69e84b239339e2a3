using System.Threading.Tasks;
using Nokia.Graphics.Imaging;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Base for every effect; a subclass builds its layers in GetEffectAsync and releases what it
    /// loaded in Dispose(bool).
    /// </summary>
    public abstract class CreativeStudioEffect
    {
        /// <summary>
        /// Gets the effect, on a received source image with a specified size.
        /// </summary>
        /// <param name="source">The source image on which the effect is applied</param>
        /// <param name="sourceSize">The size of the source image</param>
        /// <param name="renderSize">The desired size of the returned image provider</param>
        /// <returns>The produced effect.</returns>
        public virtual Task<IImageProvider> GetEffectAsync(IImageProvider source, Windows.Foundation.Size sourceSize, Windows.Foundation.Size renderSize)
        {
            // The base returns a null task, not a task holding null, so awaiting it without an
            // override throws.
            return null;
        }

        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            // Dispose(false) is never called here, so overrides release everything regardless of
            // the flag.
            Dispose(true);
        }
    }
}
