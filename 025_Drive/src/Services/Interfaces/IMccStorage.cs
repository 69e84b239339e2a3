/*
 * Stores a nullable Mcc value, with DeleteSavedMcc to remove the saved one.
 */
namespace Drive.Services.Interfaces
{
    public interface IMccStorage
    {
        int? Mcc { get; set; }
        void DeleteSavedMcc();
    }
}
