/*
 * Describes the photo being edited: its image info, current region of interest, adjustment
 * parameters and modification flags. It also offers operations to revert to the original, refresh
 * parameters, write metadata into a stream for a given saving mode, and reframe.
 */
using SinglePhotoViewerUserControl;
using System.Threading.Tasks;
using System.IO;

namespace Nokia.CreativeStudio.Model.Contracts
{
    public interface IEditingContext
    {
        ImageInfo Photo { get; }
        
        RegionOfInterest CurrentRegionOfInterest { get; set; }
        
        ImageAdjustParams ImageAdjust { get; set; }

        bool IsModified { get; }

        bool IsOriginal { get; }               

        bool IsMasterFileUpdateRequired { get; }

        Task RevertToOriginalAsync();
        void UpdateMetadata(Stream stream, SavingMode mode);
        void RefreshImageParameters();
        void UpdateHighressMetadata(Stream stream);
        Task DoReframingAsync();
    }
}
