/*
 * Declares the kinds of file box a container parser reports, and the callback signatures for
 * fetching samples, handling boxes and seeking.
 */
using MKCommon;
using ElvaZo;

namespace ContainerParser
{
public enum MK_FileBoxType
{
   kFileBox_End, 
    kFileBox_Name,                                       
    kFileBox_Start,
    kFileBox_Bndw,
    kFileBox_Mfex,
    kFileBox_Moov,
    kFileBox_Suva,
    kFileBox_Vinf
};

public delegate MK_Sample MK_GetNextSampleFunc(ref uint aTrackIndex);
public delegate int MK_FileBoxFunc(object aObj, MK_FileBoxType aType, object aArg);
public delegate long MK_ContainerParser_SeekFunc(long aTime, ref long aActualTime, ref uint aSeqNo);
}
