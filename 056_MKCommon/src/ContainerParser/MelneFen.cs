using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ContainerParser;
using ContainerSystem;
using ContainerSystem.MpuaCodec;
using ContainerParser.M3U8_Container;
using ContainerParser.WAXP_Container;
using ContainerSystem.Decoder;
using ContainerSystem.WindowsPhone;
using PriroVelHTTPlibrary;
using PriroVelHTTPlibrary.Common_functions;

namespace ContainerParser
{
    /// <summary>
    /// 정보를 보관한다.
    /// </summary>
    public class FragmentInfo
    {
        /// <summary>
        /// filename of the variant playlist
        /// 
        /// The quality of hs streaming described by M3U8 + byte range offsets.  in 3g1-a.ts it is 3G high quality
        /// </summary>
        public string filename;
    

        /// <summary>
        /// number of the file in the ffmpeg folder
        /// </summary>
        public int sequence;

        /// <summary>
        /// end of file reached there are no more file that will be added to the m3u8 file.
        /// </summary>
        public bool eof;

        /// <summary>
        /// Address of this fragment; kept apart from filename, which names the variant playlist
        /// file, so both must be set for a fragment to be fetched.
        /// </summary>
        public string url;

    }


    /// <summary>
    /// PriroVelSeekStreems의 파일 정보를 보관한다.
    /// </summary>
    public class MK_FileBox_Obj
    {
        /// <summary>
        /// Buffered file entry; Obj holds the payload as object, so readers must cast it back to
        /// its real type.
        /// </summary>
        public string Name;
        /// <summary>
        /// Unsigned, so the sequence number can never be negative.
        /// </summary>
        public uint SeqNo;
        public long Time;
        public object Obj;

    }



}
