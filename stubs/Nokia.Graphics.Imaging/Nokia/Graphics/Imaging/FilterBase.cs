// Replaces the Nokia Imaging SDK's filters' common part (not served): a filter turns the image its effect is rendering
// into a new one.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public abstract class FilterBase : IFilter, System.IDisposable
    {
        internal abstract Bitmap Process(Bitmap image);

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            FilterEffect effect = (FilterEffect)filterEffect;
            effect.Image = Process(effect.Image);
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
