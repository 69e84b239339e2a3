namespace MideLia
{
    /// <summary>
    /// Constants for 3gp file boxes. All constants are 4 byte sequences 
    /// </summary>
    public class Constants
    {
        #region Sample Description codes
        /**
        * We define a few sample description codes.
        */

        /** AVC video */
        public static readonly uint AVC1 = 0x61766331;

        /** ISO/IEC 14496-2 Video (MPEG-4 Visual) video  */
        public static readonly uint MP4V = 0x6D703476;

        /** ISO/IEC 14496-3 Audio */
        public static readonly uint MP4A = 0x6D703461;
        #endregion

        #region AVC-1
        /**
         * The <code>AVCConfigurationBox</code> is defined in ISO/IEC 14496 Part 15, Section 5.3.4.1.1
         */
        public static readonly uint AVCC = 0x61766343;   // ('avcC');
        #endregion

        #region Typical System Boxes
        /**
            * The {@link ESDBox} is defined in ISO/IEC 14496 Part 1 Section 7.2.6.5.
            */
        public static readonly uint ESDS = 0x65736473;

        /**
         * The <code>FileTypeBox</code> is defined in ISO/IEC 14496 Part 1 Section 4.3.
         */
        public static readonly uint FTYPBOX = 0x66747970;   // ('ftyp');

        /**
         * The <code>ProgressiveDownloadInformationBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.1.3
         */
        public static readonly uint PDINBOX = 0x7064696e;   // ('pdin');

        /**
         * The <code>MovieBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.2.1.
         */
        public static readonly uint MOOVBOX = 0x6d6f6f76;   // ('moov');

        /**
         * The <code>MovieHeaderBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.2.2.
         */
        public static readonly uint MVHDBOX = 0x6d766864;   // ('mvhd');

        /**
         * The <code>TrackBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.3.1.
         */
        public static readonly uint TRAKBOX = 0x7472616b;   // ('trak');

        /**
         * The <code>TrackHeaderBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.3.2.
         */
        public static readonly uint TKHDBOX = 0x746b6864;   // ('tkhd');

        /**
         * The <code>TrackReferenceBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.3.3.
         */
        public static readonly uint TREFBOX = 0x74726566;   // ('tref');

        /**
         * The <code>EditBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.6.5.
         */
        public static readonly uint EDTSBOX = 0x65647473;   // ('edts');

        /**
         * The <code>EditListBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.6.6.
         */
        public static readonly uint ELSTBOX = 0x656c7374;   // ('elst');

        /**
         * The <code>MediaBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.4.1.
         */
        public static readonly uint MDIABOX = 0x6d646961;   // ('mdia');

        /**
         * The <code>MediaHeaderBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.4.2.
         */
        public static readonly uint MDHDBOX = 0x6d646864;   // ('mdhd');

        /**
         * The <code>HandlerBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.4.3.
         */
        public static readonly uint HDLRBOX = 0x68646c72;   // ('hdlr');

        /**
         * hint - The <code>TrackReferenceTypeBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.3.3.3.
         */
        public static readonly uint HINT = 0x68696e74;   // ('hint');

        /**
         * cdsc - The <code>TrackReferenceTypeBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.3.3.3.
         */
        public static readonly uint CDSC = 0x63647363;	// ('cdsc');

        /**
         * The <code>UserDataBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.10.1.
         */
        public static readonly uint UDTABOX = 0x75647461;   // ('udta');

        /**
         * The <code>MediaInformationBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.4.4.
         */
        public static readonly uint MINFBOX = 0x6d696e66;   // ('minf');

        /**
         * The <code>HintMediaInformationHeaderBox</code> is defined in ISO/IEC 14496 Part 12 Section 12.4.2.
         */
        public static readonly uint HINFBOX = 0x68696e66;   // ('hinf');

        /**
         * The <code>SampleTableBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.5.1.
         */
        public static readonly uint STBLBOX = 0x7374626c;   // ('stbl');

        /**
         * The {@link SampleDescriptionBox} is defined in ISO/IEC 14496 Part 12 Section 8.5.2.
         */
        public static readonly uint STSDBOX = 0x73747364;   // ('stsd');

        /**
         * The <code>DecodingTimeToSampleBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.6.1.2.
         */
        public static readonly uint STTSBOX = 0x73747473;   // ('stts');

        /**
         * The <code>CompositionTimeToSampleBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.6.1.3.
         */
        public static readonly uint CTTSBOX = 0x63747473;   // ('ctts');

        /**
         * The <code>SampleToChunkBox</code> is defined in ISO/IEC 14496  Part 12 Section 8.7.4.
         */
        public static readonly uint STSCBOX = 0x73747363;   // ('stsc');

        /**
         * The <code>SampleSizeBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.3.2.
         */
        public static readonly uint STSZBOX = 0x7374737A;   // ('stsz');

        /**
         * The <code>SampleSizeBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.3.3.
         */
        public static readonly uint STZ2BOX = 0x73747A32;   // ('stz2');

        /**
         * The <code>ChunkOffsetBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.5.
         */
        public static readonly uint STCOBOX = 0x7374636f;   // ('stco');

        /**
         * The <code>ChunkLargeOffsetBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.5.
         */
        public static readonly uint CO64BOX = 0x636f3634;   // ('co64');

        /**
         * The <code>SyncSampleBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.10.1.
         */
        public static readonly uint STSSBOX = 0x73747373;   // ('stss');

        /**
         * stsh - The <code>ShadowSyncSampleBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.6.3.
         */
        public static readonly uint STSHBOX = 0x73747368;   // ('stsh');

        /**
         * padb - The <code>PaddingBitsBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.6.
         */
        public static readonly uint PADBBOX = 0x70616462;   // ('padb');

        /**
         * stdp - The <code>DegradationPriorityBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.6.
         */
        public static readonly uint STDPBOX = 0x73746470;   // ('stdp');

        /**
         * sdtp - See 8.6.4 "Independent and Disposable Samples" of the ISO/IEC 14496 Part 12 specification.
         */
        public static readonly uint SDTPBOX = 0x73647470;   // ('sdtp');

        /**
         * sbpg - See 8.9.2 "Sample To Group" of the ISO/IEC 14496 Part 12 specification.
         */
        public static readonly uint SBGPBOX = 0x73626770;   // ('sbgp');

        /**
         * See 8.9.3 "Sample Group Description "sgpd" of the ISO/IEC 14496 Part 12 specification.
         */
        public static readonly uint SGPDBOX = 0x73677064;   // ('sgpd');

        /**
         * subs - See 8.7.7.1 "Support for Sub-Sample Information" of the ISO/IEC 14496 Part 12 specification.
         */
        public static readonly uint SUBSBOX = 0x73756273;   // ('subs');

        /**
         * MovieExtendsBox
         */
        public static readonly uint MVEXBOX = 0x6D766578;   // ('mvex');

        /**
         * mehd - MovieBox and MovieFragmentBox
         */
        public static readonly uint MEHDBOX = 0x6d656864;   // ('mehd');

        /**
         * TrackExtendsBox
         */
        public static readonly uint TREXBOX = 0x74726578;   // ('trex');

        /**
         * IPMPControlBox
         */
        public static readonly uint IPMCBOX = 0x69706d63;   // ('ipmc');

        /**
         * MovieFragmentBox
         */
        public static readonly uint MOOFBOX = 0x6d6f6f66;   // ('moof');

        /**
         * MovieFragmentHeaderBox
         */
        public static readonly uint MFHDBOX = 0x6d666864;   // ('mfhd');

        /**
         * TrackFragmentBox
         */
        public static readonly uint TRAFBOX = 0x74726166;   // ('traf');

        /**
         * TrackFragmentHeaderBox
         */
        public static readonly uint TFHDBOX = 0x74666864;   // ('tfhd');

        /**
         * track_fragment_run
         */
        public static readonly uint TRUNBOX = 0x7472756E;   // ('trun');

        /**
         * MovieFragmentRandomAccessBox
         */
        public static readonly uint MFRABOX = 0x6d667261;   // ('mfra');

        /**
         * TrackFragmentRandomAccessBox
         */
        public static readonly uint TFRABOX = 0x74667261;   // ('tfra');

        /**
         * MovieFragmentRandomAccessOffsetBox
         */
        public static readonly uint MFROBOX = 0x6d66726f;   // ('mfro');
        /**
         * MovieDataBox
         */
        public static readonly uint MDATBOX = 0x6D646174;   // ('mdat');

        /**
         * FreeSpaceBox
         */
        public static readonly uint FREEBOX = 0x66726565;   // ('free');

        /**
         * FreeSpaceBox - alternative
         */
        public static readonly uint SKIPBOX = 0x736B6970;   // ('skip');

        /**
         * metadata
         */
        public static readonly uint METABOX = 0x6D657461;  //('meta');

        #endregion

        #region Extra Boxes

        /**
         * dinf
         */
        public static readonly uint DINFBOX = 0x64696E66;  //('dinf');

        /**
         * hmhd - Hint media header. This 4cc names the <code>HintMediaHeaderBox</code>
         */
        public static readonly uint HMHDBOX = 0x686D6864;   // ('hmhd');

        /**
         * vmhd - Video media header. This 4cc names the <code>VideoMediaHeaderBox</code>
         */
        public static readonly uint VMHDBOX = 0x766D6864;   // ('vmhd');

        /**
         * smhd - Sound media header. This 4cc names the <code>SoundMediaHeaderBox</code>
         */
        public static readonly uint SMHDBOX = 0x736D6864;   // ('smhd');

        /**
         * nmhd - Null media header.
         */
        public static readonly uint NMHDBOX = 0x6e6d6864;   // ('nmhd');

        /**
         * trpy - box transmission statistics for an RTP sender (used for both 32-bit and 64-bit versions
         * of the statistics
         */
        public static readonly uint TRPYBOX = 0x74727079;   // ('trpy');

        /**
         * nump -  packet and payload counts box
         */
        public static readonly uint NUMPBOX = 0x6e756d70;   // ('nump');

        /**
         * tpyl - packet and payload counts box
         */
        public static readonly uint TPYLBOX = 0x7470796C;   // ('tpyl');

        /**
         * totl - box transmission statistics for an RTP sender (used for both 32-bit and 64-bit versions
         * of the statistics)
         */
        public static readonly uint TOTLBOX = 0x746F746C;   // ('totl');

        /**
         * npck - box transmission statistics for an RTP sender (used for both 32-bit and 64-bit versions
         * of the statistics).
         */
        public static readonly uint NPCKBOX = 0x6E70636B;   // ('npck');

        /**
         * tpay - box transmission statistics for an RTP sender (used for both 32-bit and 64-bit versions
         * of the statistics)
         */
        public static readonly uint TPAYBOX = 0x74706179;   // ('tpay');

        /**
         * maxr - maximum data rate box
         */
        public static readonly uint MAXRBOX = 0x6D617872;   // ('maxr');

        /**
         * dmed - 64-bit count of RTP media (non-repeat) bytes sent
         */
        public static readonly uint DMEDBOX = 0x646D6564;   // ('dmed');

        /**
         * dimm - 64-bit count of RTP bytes sent that were immediately transmitted in the packet
         * that contained them, because of the bewte fields mechanism
         */
        public static readonly uint DIMMBOX = 0x64696D6D;   // ('dimm');

        /**
         * drep - 64-bit count of bytes that were sent in RTP packets where the bytes were
         * repeated elsewhere in the RTP stream
         */
        public static readonly uint DREPBOX = 0x64726570;   // ('drep');

        /**
         * tmin - unsigned integer (32 bits) indicating the minimum relative transmission time of any packet
         * in this track, as a 32 bit expression of the track's timescale.
         */
        public static readonly uint TMINBOX = 0x746D696E;   // ('tmin');

        /**
         * tmax - unsigned integer (32 bits) indicating the minimum relative transmission time of any packet
         * in this track, as a 32 bit expression of the track's timescale.
         */
        public static readonly uint TMAXBOX = 0x746D6178;   // ('tmax');

        /**
         * tmax - maximum media transmission time
         */
        public static readonly uint PMAXBOX = 0x706D6178;   // ('pmax');

        /**
         * dmax -  maximum media media duration.
         */
        public static readonly uint DMAXBOX = 0x646D6178;   // ('dmax');

        /**
         * payt - payload type string
         */
        public static readonly uint PAYTBOX = 0x70617974;   // ('payt');

        /**
         * Url - absolute or relative URL which is bytewise continuous with the logical extent of the movie
         * box (the Movie Box and its descendants), but which is outside this box
         */
        public static readonly uint URLBOX = 0x75726c20;   // ('url ');

        /**
         * Urn - absolute or relative URN which is bytewise continuous with the logical extent of the movie
         * box (the Movie Box and its descendants), but which is outside this box
         */
        public static readonly uint URNBOX = 0x75726e20;   // ('urn ');

        /**
         * dref - The <code>DataReferenceBox</code> is defined in ISO/IEC 14496 Part 12 Section 8.7.2. This 4CC names
         * the data reference box.
         */
        public static readonly uint DREFBOX = 0x64726566;   // ('dref');
        #endregion

        #region RTP/MPEG2 Boxes
        /**
         * hnti - The <code>HintMediaInformationBox</code> is defined in ISO/IEC 14496 Part 12 Section 12.4.3.
         */
        public static readonly uint HNTIBOX = 0x686E7469;   // ('hnti');

        /**
         * rtp - RTP flag in Hint Information box inside a Media Information Box
         */
        public static readonly uint RTPBOX = 0x72747020;    // ('rtp ');

        /**
        * sdp - description for the stream that contains this box.
        */
        public static readonly uint SDPBOX = 0x73647020;    // ('sdp ');

        /**
         * vide -  video handler in handler reference box
         */
        public static readonly uint VIDE = 0x76696465;

        /**
         * soun - sound handler in handler reference box
         */
        public static readonly uint SOUN = 0x736F756E;

        /**
         * cprt - copyright box that contains the copyright info for clip
         */
        public static readonly uint CPRT = 0x63707274;

        /**
         * name - name box
         */
        public static readonly uint NAME = 0x6E616D65; //('name'),

        /**
         * A Universally Unique Identifier (UUID) is an identifier; it provides a way to identify
         * the type and use of a block of data. It is especially suitable where the namespace is
         * widely distributed, and different types are defined by different parties without direct co-ordination.
         */
        public static readonly uint UUIDBOX = 0x75756964; //('uuid'),

        /**
         * prirovel special boxes
         */
        public static readonly uint MOBIBOX = 0x6d6f6269; //('elranex'),

        /**
         * E  O  F
         */
        public static readonly uint EOFBOX = 0x656F6620; //('eof '),

        /**
         * mfex
         */
        public static readonly uint MFEXBOX = 0x6d666578; //('mfex'),

        /**
         * file
         */
        public static readonly uint FILEBOX = 0x66696c65; //('file'),

        /**
         * bndw
         */
        public static readonly uint BNDWBOX = 0x626E6477; //('bndw');
        #endregion
    }
}
