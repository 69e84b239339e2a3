/*
 * Kind of master file: Highress, DotOrig, or none.
 */
namespace Nokia.CreativeStudio.Model
{
     public enum MasterFileType{
        Highress,
        DotOrig,
        None
    }
}
