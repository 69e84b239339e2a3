/*
 * Parses an H.264 sequence parameter set from one NAL unit into a seq_parameter_set_rbsp_t.
 * ProcessSPS copies the bytes after the one-byte NAL header and drops each 0x03 that follows two
 * zero bytes using EBSPtoRBSP. It trims trailing zero bytes with RBSPtoSODB, then hands a new
 * Bitstream to InterpretSPS. InterpretSPS reads the fields in syntax order, using Scaling_List for
 * scaling matrices and InitVUI followed by ReadVUI, which calls ReadHRDParameters for each HRD
 * block present. The parameter classes allocate their arrays at fixed maximum sizes, and the cycle
 * count and CPB count are checked against those sizes before any array is filled. Valid is set
 * only when InterpretSPS reaches its end.
 */
using System;
using System.Linq;

using ElvaZo;

namespace MediaHeaderParser
{
    public class Parset
    {
        /// <summary>
        /// Capacity of each per-schedule array in hrd_parameters_t; ReadHRDParameters rejects
        /// cpb_cnt_minus1 of 32 or more, so its loop index stays below this.
        /// </summary>
        public static readonly uint MAXIMUMVALUEOFcpb_cnt = 32;
        public static readonly uint MAXnum_slice_groups_minus1 = 8;
        /// <summary>
        /// Length of offset_for_ref_frame; InterpretSPS stops before the loop when the signalled
        /// cycle count is larger, so a count of exactly 256 still fits.
        /// </summary>
        public static readonly uint MAXnum_ref_frames_in_pic_order_cnt_cycle = 256;
        /// <summary>
        /// These four profile values make InterpretSPS read the extra chroma, bit-depth and
        /// scaling-matrix fields; the other accepted profiles keep the defaults set just before
        /// that branch.
        /// </summary>
        public static readonly uint FREXT_HP = 100;
        public static readonly uint FREXT_Hi10P = 110;
        public static readonly uint FREXT_Hi422 = 122;
        public static readonly uint FREXT_Hi444 = 144;
        /// <summary>
        /// Number of consecutive zero bytes after which EBSPtoRBSP inspects the next byte for 0x03
        /// or a forbidden value.
        /// </summary>
        public static readonly uint ZEROBYTES_SHORTSTARTCODE = 2;
        public enum SE_type
        {	// type_value
	        SE_HEADER,																/* 0 */
 	        SE_PTYPE,																/* 1 */
	        SE_MBTYPE,																/* 2 */
	        SE_REFFRAME,															/* 3 */
	        SE_INTRAPREDMODE,														/* 4 */
	        SE_MVD,																	/* 5 */
        	SE_CBP_INTRA,															/* 6 */
	        SE_LUM_DC_INTRA,														/* 7 */
	        SE_CHR_DC_INTRA,														/* 8 */
	        SE_LUM_AC_INTRA,														/* 9 */
	        SE_CHR_AC_INTRA,														/* 10 */
	        SE_CBP_INTER,															/* 11 */
	        SE_LUM_DC_INTER,														/* 12 */
	        SE_CHR_DC_INTER,														/* 13 */
	        SE_LUM_AC_INTER,														/* 14 */
	        SE_CHR_AC_INTER,														/* 15 */
	        SE_DELTA_QUANT_INTER,													/* 16 */
	        SE_DELTA_QUANT_INTRA,													/* 17 */
	        SE_BFRAME,																/* 18 */
	        SE_EOS,																	/* 19 */
	        SE_MAX_ELEMENTS		 													//!< number of maximum syntax elements, this MUST be the last one!						
        }
        /// <summary>
        /// Holds one decoded syntax element; mapping lets a caller supply how a length and info
        /// pair turn into value1 and value2, which come back through the ref arguments.
        /// </summary>
        public class SyntaxElement
        {
            public int type;				//!< type of syntax element for data part.
            public int value1;				//!< numerical value of syntax element
            public int value2;				//!< for blocked symbols, e.g. run/level
            public int len;					//!< length of code
            public int inf;					//!< info part of UVLC code
            public UInt32 bitpattern;			//!< UVLC bitpattern
            public int context;				//!< CABAC context
            public int k;					//!< CABAC context for coeff_count,uv

            // CABAC Decoding
            public delegate void mappingDelegate(int len,int info, ref int value1, ref int value2);
            public mappingDelegate mapping;		//!< used for CABAC: mapping rule for ue(v)-values to syntactical elements

        }
        /// <summary>
        /// Read state for one RBSP; ProcessSPS creates one per call, fills streamBuffer, sets both
        /// length fields to the trimmed byte count and starts both offsets at zero.
        /// </summary>
        public class Bitstream
        {
            public int read_len;				//!< actual position in the codebuffer, CABAC only
            public int code_len;				//!< overall codebuffer length, CABAC only
            public int frame_bitoffset;		//!< actual position in the codebuffer, bit-oriented, CAVLC only
            public int bitstream_length;		//!< over codebuffer lnegth, byte oriented, CAVLC only
            // for CABAC, códebuffer is in Mediaframe
            // for CAVLC, the syntax elements are written to the buffer directly.
            //     --> EPES: buffer contains current NAL
            //     --> MPES: in non seperate partition mode buffer contains the whole slice,
            //                     in sep. part. mode buffer is switched between the different partitions
            public byte[] streamBuffer;					//!< actual codebuffer for read bytes
            public int ei_flag;				//!< error indication, 0: no error, else unspecified error
        }
        public class hrd_parameters_t
        {
            public UInt32 cpb_cnt_minus1;
            public UInt32 bit_rate_scale;
            public UInt32 cpb_size_scale;
            public UInt32[] bit_rate_value_minus1;
            public UInt32[] cpb_size_value_minus1;
            public UInt32[] cbr_flag;
            public UInt32 initial_cpb_removal_delay_length_minus1;
            public UInt32 cpb_removal_delay_length_minus1;
            public UInt32 dpb_output_delay_length_minus1;
            public UInt32 time_offset_length;
            /// <summary>
            /// Arrays are sized to MAXIMUMVALUEOFcpb_cnt so ReadHRDParameters can index up to
            /// cpb_cnt_minus1 = 31 without reallocating.
            /// </summary>
            public hrd_parameters_t()
            {
                bit_rate_value_minus1 = new uint[MAXIMUMVALUEOFcpb_cnt];
                cpb_size_value_minus1 = new uint[MAXIMUMVALUEOFcpb_cnt];
                cbr_flag = new uint[MAXIMUMVALUEOFcpb_cnt];
            }
        }
        public class vui_seq_parameters_t
        {
            public int aspect_ratio_info_present_flag;
            public UInt32 aspect_ratio_idc;
            public UInt32 sar_width;
            public UInt32 sar_height;
            public int overscan_info_present_flag;
            public int overscan_appropriate_flag;
            public int video_signal_type_present_flag;
            public int video_format;
            public int video_full_range_flag;
            public int colour_description_present_flag;
            public UInt32 colour_primaries;
            public UInt32 transfer_characteristics;
            public UInt32 matrix_coefficients;
            public int chroma_location_info_present_flag;
            public UInt32 chroma_sample_loc_type_top_field;
            public UInt32 chroma_sample_loc_type_bottom_field;
            public int timing_info_present_flag;
            public UInt32 num_units_in_tick;
            public UInt32 time_scale;
            public int fixed_frame_rate_flag;
            public int nal_hrd_parameters_present_flag;
            public hrd_parameters_t nal_hrd_parameters;
            public int vcl_hrd_parameters_present_flag;
            public hrd_parameters_t vcl_hrd_parameters;
            public int low_delay_hrd_flag;
            public int pic_struct_present_flag;
            public int bitstream_restriction_flag;
            public int motion_vectors_over_pic_boundaries_flag;
            public UInt32 max_bytes_per_pic_denom;
            public UInt32 max_bits_per_mb_denom;
            public UInt32 log2_max_mv_length_vertical;
            public UInt32 log2_max_mv_length_horizontal;
            public UInt32 num_reorder_frames;
            public UInt32 max_dec_frame_buffering;
            /// <summary>
            /// Both HRD blocks are allocated up front because ReadVUI passes them to
            /// ReadHRDParameters to be filled in place.
            /// </summary>
            public vui_seq_parameters_t()
            {
                nal_hrd_parameters = new hrd_parameters_t();
                vcl_hrd_parameters = new hrd_parameters_t();
            }
        }
        public class seq_parameter_set_rbsp_t
        {
            /// <summary>
            /// Set to 1 only at the end of InterpretSPS; an early return leaves it untouched, so a
            /// reused object keeps its earlier value.
            /// </summary>
            public int Valid ;	// indicates the parameter set is valid
 
	        public UInt32 profile_idc;
	        public int constrained_set0_flag;
	        public int constrained_set1_flag;
	        public int constrained_set2_flag;
	        public int constrained_set3_flag;
	        public UInt32 level_idc;							
	        public UInt32  seq_parameter_set_id;				// ue(v)
	        public UInt32 chroma_format_idc;
	        public int seq_scaling_matrix_present_flag;		// u(1)
	        public int[] seq_scaling_list_present_flag ;		// u(1)
	        public int[][] ScalingList4x4;
	        public int[][]ScalingList8x8;
	        public int[] UseDefaultScalingMatrix4x4Flag ;
	        public int[] UseDefaultScalingMatrix8x8Flag ;
	        public UInt32 bit_depth_luma_minus8;				// ue(v)
	        public UInt32 bit_depth_chroma_minus8;				// ue(v)
	        public UInt32  log2_max_frame_num_minus4;			// ue(v)
	        public UInt32 pic_order_cnt_type;					// ue(v)
	        public UInt32 log2_max_pic_order_cnt_lsb_minus4;		// ue(v)
	        public int delta_pic_order_always_zero_flag;
	        public int offset_for_non_ref_pic;
	        public int offset_for_top_to_bottom_field;
	        public UInt32 num_ref_frames_in_pic_order_cnt_cycle;	// ue(v)
	        public int[] offset_for_ref_frame ;
	        public UInt32 num_ref_frames;							// ue(v)
	        public int gaps_in_frame_num_value_allowed_flag;   // u(1)
	        public UInt32 pic_width_in_mbs_minus1;				// ue(v)
	        public UInt32 pic_height_in_map_units_minus1;		// ue(v)
	        public int frame_mbs_only_flag;						// u(1)
	        public int mb_adaptive_frame_field_flag;				// u(1)
	        public int direct_8x8_inference_flag;					// u(1)
	        public int frame_cropping_flag;						// u(1)
	        public UInt32 frame_cropping_rect_left_offset;		// ue(v)
	        public UInt32 frame_cropping_rect_right_offset;		// ue(v)
	        public UInt32 frame_cropping_rect_top_offset;			// ue(v)
	        public UInt32 frame_cropping_rect_bottom_offset;		// ue(v)
	        public int vui_parameters_present_flag;				// u(1)
	        public vui_seq_parameters_t vui_seq_parameters;
            /// <summary>
            /// Sizes follow the scaling-list loop in InterpretSPS: eight present flags, the first
            /// six selecting 16-entry lists and the last two 64-entry lists, plus one default flag
            /// per list.
            /// </summary>
            public seq_parameter_set_rbsp_t()
            {
                seq_scaling_list_present_flag = new int[8];
                ScalingList4x4 = new int[6][];
                for (int i = 0; i < 6; i++)
                {
                    ScalingList4x4[i] = new int[16];
                }
                ScalingList8x8 = new int[2][];
                for (int i = 0; i < 2; i++)
                {
                    ScalingList8x8[i] = new int[64];
                }
                UseDefaultScalingMatrix4x4Flag = new int[6];
                UseDefaultScalingMatrix8x8Flag = new int[2];
                offset_for_ref_frame = new int[MAXnum_ref_frames_in_pic_order_cnt_cycle];
                vui_seq_parameters = new vui_seq_parameters_t();
            }
            

        }
        /// <summary>
        /// Used by Scaling_List: the j-th coded value is stored at index ZZ_SCAN[j] for 16-entry
        /// lists or ZZ_SCAN8[j] for 64-entry lists.
        /// </summary>
        public static byte[] ZZ_SCAN = new byte [16] {  0, 1, 4, 8, 5, 2, 3, 6, 9, 12, 13, 10, 7, 11, 14, 15};
        public static byte[] ZZ_SCAN8 = new byte[64] {  0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
                                            12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
                                            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
                                            58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63
                                          };

        /// <summary>
        /// Takes one SPS NAL unit whose first byte is the NAL header and aSPSLength counts that
        /// header. Returns false only when EBSPtoRBSP rejects the payload, in which case sps has
        /// not been touched; otherwise returns true after InterpretSPS has run.
        /// </summary>
        public static bool ProcessSPS(seq_parameter_set_rbsp_t sps, byte[] aSPS, int aSPSLength)
        {
            // The header byte is skipped by copying from index 1; working on a copy leaves the
            // caller's array unchanged even though the stripping below rewrites the buffer in
            // place.
            int NumBytesInRBSP = aSPSLength - 1;//strip Nal header
 
            Bitstream s = new Bitstream();
            s.streamBuffer = new byte[NumBytesInRBSP];
            Buffer.BlockCopy(aSPS, 1, s.streamBuffer, 0, NumBytesInRBSP);

            //In-place conversion of EBSPtoRBSP 
            NumBytesInRBSP = EBSPtoRBSP(s.streamBuffer, NumBytesInRBSP, 0);
            // A negative result means two zero bytes were followed by a forbidden byte.
            if (NumBytesInRBSP < 0)
            {
                return false;
            }
            // RBSPtoSODB returns the length up to and including the byte that holds the last set
            // bit; the CAVLC and CABAC length fields both get that value.
            s.code_len = s.bitstream_length = RBSPtoSODB(s.streamBuffer, NumBytesInRBSP);
            s.ei_flag = 0;
            s.read_len = s.frame_bitoffset = 0;

            // Whether the SPS was fully parsed shows in sps.Valid, not in this method's return
            // value.
            InterpretSPS(s, sps);
            s = null;
            return true;

        }

        /// <summary>
        /// Copies the bytes from begin_bytepos to end_bytepos onto themselves, dropping each 0x03
        /// that follows two zero bytes. Returns the new length, or -1 when two zeros are followed
        /// by 0x00, 0x01 or 0x02, or when a dropped 0x03 is followed by a byte above 0x03.
        /// </summary>
        public static int EBSPtoRBSP(byte[] streamBuffer, int end_bytepos, int begin_bytepos)
        {
            // Counts consecutive zero bytes copied so far; it resets on any nonzero byte and after
            // a dropped 0x03, and the checks below keep it from passing 2.
            int info_bytepos = 0;
            // An inverted range is returned as is, with no bytes touched.
            if (end_bytepos < begin_bytepos)
            {
                return (end_bytepos);
            }

            int j = begin_bytepos;
            for (int i = begin_bytepos; i < end_bytepos; i++)
            {
                //starting from begin_bytepos to avoid header information
                //in NAL Unit, 0x000000 or 0x000001 or 0x000002 shouldn't occur at all
                if (info_bytepos == ZEROBYTES_SHORTSTARTCODE && streamBuffer[i] < 0x3)
                {
                    // Two zeros followed by 0x00, 0x01 or 0x02 may not occur inside a payload, so
                    // the whole buffer is rejected.
                    return (-1);
                }

                // Two zeros then 0x03: the 0x03 is skipped by advancing i past it, and the zero
                // count starts over.
                if (info_bytepos == ZEROBYTES_SHORTSTARTCODE && streamBuffer[i] == 0x3)
                {
                    //check next byte
                    if ((i < end_bytepos - 1) && streamBuffer[i + 1] > 0x3)
                    {
                        // Only bytes 0x00 to 0x03 may follow a dropped 0x03.
                        return (-1);
                    }
                    //if cabac_zero_word is used, the final byte of a NAL unit should not be 0x03
                    if (i == end_bytepos - 1)
                    {
                        // A final 0x03 after two zeros is dropped and copying ends; j is the
                        // length without it.
                        return j;
                    }
                    // Example: 00 00 03 01 becomes 00 00 01, and the method returns 3.
                    i++;
                    info_bytepos = 0;
                }
                // j never runs ahead of i, so writing into the same array only overwrites bytes
                // already read.
                streamBuffer[j] = streamBuffer[i];
                if (streamBuffer[i] == 0x00)
                {
                    info_bytepos++;
                }
                else
                {
                    info_bytepos = 0;
                }
                j++;
            }
            return j; //Return Stripped size
        }
        /// <summary>
        /// Scans the bits of the last byte from the least significant upward to find the final set
        /// bit; a byte with no set bit is dropped and the scan moves to the byte before. Example:
        /// length 5 ending in 0x80, 0x00: byte 4 has no set bit, so the length becomes 4, then bit
        /// 7 of 0x80 is found and 4 is returned. The byte holding that bit stays inside the length.
        /// </summary>
        public static int RBSPtoSODB(byte[] streamBuffer, int last_byte_pos)
        {
            // go to last byte
            int SODBtoRBSPBits = 0;
            int info = streamBuffer[last_byte_pos - 1] & (0x01 << SODBtoRBSPBits);

            while (info == 0)
            {
                SODBtoRBSPBits++;
                // Eight zero bits mean the whole byte is trailing padding.
                if (SODBtoRBSPBits == 8)
                {
                    MKType.MK_ASSERT(last_byte_pos != 0);
                    last_byte_pos--;
                    SODBtoRBSPBits = 0;
                }
                info = streamBuffer[last_byte_pos - 1] & (0x01 << SODBtoRBSPBits); // set up control words
            }
            return last_byte_pos;
        }

        /// <summary>
        /// Reads the SPS fields into sps in syntax order. Each read takes the next bits from s, so
        /// the order of the calls and the conditions around them must match the bitstream exactly.
        /// Returns 0 on every path; whether parsing finished is shown by sps.Valid.
        /// </summary>
        public static int InterpretSPS(Bitstream s, seq_parameter_set_rbsp_t sps)
        {
              int retValue = 0;
	          sps.profile_idc= (uint)VLC.u_v(8, "SPS: profile_idc", s);
	            // Only these seven profile values are parsed; any other value returns at once,
	            // leaving the remaining fields and Valid unchanged.
	            if (sps.profile_idc != 66 && sps.profile_idc != 77 && sps.profile_idc != 88 && sps.profile_idc != FREXT_HP &&
                    sps.profile_idc != FREXT_Hi10P && sps.profile_idc != FREXT_Hi422 && sps.profile_idc != FREXT_Hi444)
	            {
		            return retValue;
	            }
	            sps.constrained_set0_flag= VLC.u_1 ("SPS: constrained_set0_flag", s);
	            sps.constrained_set1_flag= VLC.u_1 ("SPS: constrained_set1_flag", s);
	            sps.constrained_set2_flag= VLC.u_1 ("SPS: constrained_set2_flag", s);
	            sps.constrained_set3_flag= VLC.u_1 ("SPS: constrained_set3_flag", s);
	            // Read even though the value is not kept, so that level_idc starts at the right
	            // bit.
	            int reserved_zero = VLC.u_v(4, "SPS: reserved_zero_4bits", s);
                MKType.MK_ASSERT(0 == reserved_zero);

	            sps.level_idc		= (UInt32) VLC.u_v(8, "SPS: level_idc", s);
	            sps.seq_parameter_set_id= (UInt32) VLC.ue_v("SPS: seq_parameter_set_id", s);
	            // Defaults for profiles without the extension fields: chroma_format_idc 1, and bit
	            // depths stored as minus8 values of 0.
	            sps.chroma_format_idc = 1;
	            sps.bit_depth_luma_minus8 = 0;
	            sps.bit_depth_chroma_minus8 = 0;
	            if (sps.profile_idc == FREXT_HP || sps.profile_idc == FREXT_Hi10P || 
                    sps.profile_idc == FREXT_Hi422 || sps.profile_idc == FREXT_Hi444)
	            {
		            sps.chroma_format_idc= (UInt32) VLC.ue_v( "SPS: chroma_format_idc", s);
		            if ( sps.chroma_format_idc == 3 )
			            VLC.u_1 ("SPS: residue_transform_flag", s);
		            sps.bit_depth_luma_minus8= (UInt32) VLC.ue_v( "SPS: bit_depth_luma_minus8", s);
                    sps.bit_depth_chroma_minus8 = (UInt32)VLC.ue_v("SPS: bit_depth_chroma_minus8", s);
		            // Read and discarded so the scaling-matrix flag that follows starts at the
		            // right position.
		            VLC.u_1 ("SPS: lossless_qpprime_y_zero_flag", s);
		            sps.seq_scaling_matrix_present_flag= VLC.u_1 ("SPS: seq_scaling_matrix_present_flag", s);
		            if(sps.seq_scaling_matrix_present_flag != 0)
		            {
                        UInt32 i;

                        // Entries 0 to 5 are 16-entry lists and entries 6 and 7 are 64-entry lists
                        // stored at i - 6; a list whose present flag is 0 keeps its earlier
                        // contents.
                        for (i = 0; i < 8; i++)
                        {
		                    sps.seq_scaling_list_present_flag[i]= VLC.u_1 ("SPS: seq_scaling_list_present_flag", s);
                            if (sps.seq_scaling_list_present_flag[i] != 0)
                            {
			                    if (i < 6)
                                {								
				                    Scaling_List (ref sps.ScalingList4x4[i], 16, ref sps.UseDefaultScalingMatrix4x4Flag[i], s);
                                }
			                    else
                                {
				                    Scaling_List (ref sps.ScalingList8x8[i-6], 64, ref sps.UseDefaultScalingMatrix8x8Flag[i-6], s);
                                }
                            }
                        }
		            }
	            }

	            sps.log2_max_frame_num_minus4= (UInt32) VLC.ue_v( "SPS: log2_max_frame_num_minus4", s);
	            sps.pic_order_cnt_type= (UInt32) VLC.ue_v( "SPS: pic_order_cnt_type", s);
	            // Type 0 reads one field, type 1 reads a cycle of offsets, and any other type
	            // reads nothing here.
	            if (sps.pic_order_cnt_type == 0)
	            {
		            sps.log2_max_pic_order_cnt_lsb_minus4= (UInt32) VLC.ue_v( "SPS: log2_max_pic_order_cnt_lsb_minus4", s);
	            }
	            else if (sps.pic_order_cnt_type == 1)
	            {
		            sps.delta_pic_order_always_zero_flag = VLC.u_1 ("SPS: delta_pic_order_always_zero_flag", s);
		            sps.offset_for_non_ref_pic = VLC.se_v( "SPS: offset_for_non_ref_pic", s);
		            sps.offset_for_top_to_bottom_field = VLC.se_v("SPS: offset_for_top_to_bottom_field", s);
		            sps.num_ref_frames_in_pic_order_cnt_cycle= (UInt32) VLC.ue_v( "SPS: num_ref_frames_in_pic_order_cnt_cycle", s);
                    // A cycle longer than offset_for_ref_frame can hold ends parsing; Valid is not
                    // set and all later fields stay unread.
                    if (sps.num_ref_frames_in_pic_order_cnt_cycle > MAXnum_ref_frames_in_pic_order_cnt_cycle)
                    {
                        return retValue;
                    }
                    UInt32 i=0;

                    // Example: a count of 3 fills offset_for_ref_frame[0] to [2]; a count of 0
                    // reads nothing.
                    for (; i < sps.num_ref_frames_in_pic_order_cnt_cycle; i++)
                    {
                        sps.offset_for_ref_frame[i] = VLC.se_v("SPS: offset_for_ref_frame[i]", s);
                    }
		            
	            }
                sps.num_ref_frames = (uint)VLC.ue_v("SPS: num_ref_frames", s);
                sps.gaps_in_frame_num_value_allowed_flag = VLC.u_1("SPS: gaps_in_frame_num_value_allowed_flag", s);
                sps.pic_width_in_mbs_minus1 = (uint)VLC.ue_v("SPS: pic_width_in_mbs_minus1", s);
                sps.pic_height_in_map_units_minus1 = (uint)VLC.ue_v("SPS: pic_height_in_map_units_minus1", s);
                sps.frame_mbs_only_flag = VLC.u_1("SPS: frame_mbs_only_flag", s);
                // mb_adaptive_frame_field_flag is present only when frame_mbs_only_flag is 0;
                // otherwise the field keeps its earlier value, 0 on a new object.
                if (sps.frame_mbs_only_flag == 0)
                {
                    sps.mb_adaptive_frame_field_flag = VLC.u_1("SPS: mb_adaptive_frame_field_flag", s);
                }
                sps.direct_8x8_inference_flag = VLC.u_1("SPS: direct_8x8_inference_flag", s);
                sps.frame_cropping_flag = VLC.u_1("SPS: frame_cropping_flag", s);
                // Crop offsets follow only when cropping is signalled; otherwise they keep their
                // earlier values.
                if (sps.frame_cropping_flag != 0)
                {
                    sps.frame_cropping_rect_left_offset = (uint)VLC.ue_v("SPS: frame_cropping_rect_left_offset", s);
                    sps.frame_cropping_rect_right_offset = (uint)VLC.ue_v("SPS: frame_cropping_rect_right_offset", s);
                    sps.frame_cropping_rect_top_offset = (uint)VLC.ue_v("SPS: frame_cropping_rect_top_offset", s);
                    sps.frame_cropping_rect_bottom_offset = (uint)VLC.ue_v("SPS: frame_cropping_rect_bottom_offset", s);
                }
                sps.vui_parameters_present_flag = VLC.u_1("SPS: vui_parameters_present_flag", s);
	            // InitVUI must run before ReadVUI: it sets the default matrix_coefficients, which
	            // ReadVUI overwrites only when a colour description is present.
	            InitVUI(sps);
	            ReadVUI(s, sps);
                // Reached only after every field, including the VUI, has been read.
                sps.Valid = 1;
                return retValue;
        }


        /// <summary>
        /// Decodes one scaling list from deltas: each delta is added to the previous scale modulo
        /// 256, and the result is stored at the scan index for position j. Once a delta yields 0,
        /// no more deltas are read and every remaining entry repeats the last scale. Example:
        /// deltas 2 then -10 give 10, then (10 - 10 + 256) % 256 = 0, so every entry is 10. A first
        /// delta of -8 gives 0 at once, sets UseDefaultScalingMatrix to 1 and leaves every entry at
        /// 8.
        /// </summary>
        public  static void Scaling_List(ref int[]scalingList, int sizeOfScalingList, ref int UseDefaultScalingMatrix, Bitstream s)
        {
            int lastScale = 8;
            int nextScale = 8;
            for (int j = 0; j < sizeOfScalingList; j++)
            {
                // sizeOfScalingList must be 16 or 64; any other size uses ZZ_SCAN8, which has 64
                // entries.
                int scanj = (sizeOfScalingList == 16) ? ZZ_SCAN[j] : ZZ_SCAN8[j];

                if (nextScale != 0)
                {
                    int delta_scale = VLC.se_v("   : delta_sl   ", s);
                    // Adding 256 keeps the dividend non-negative for deltas down to -(lastScale +
                    // 256), because C#'s % keeps the sign of the dividend; the result lies in 0 to
                    // 255.
                    nextScale = (lastScale + delta_scale + 256) % 256;
                    // Rewritten on every delta read; a zero at scan index 0 stops further reads,
                    // so a 1 set there stays.
                    UseDefaultScalingMatrix = (scanj == 0 && nextScale == 0) ? 1 : 0;
                }

                // A zero nextScale is never stored; the previous scale is repeated instead.
                scalingList[scanj] =  nextScale == 0 ? lastScale : nextScale;
                lastScale = scalingList[scanj];
            }
        }

        /// <summary>
        /// Only matrix_coefficients gets a default; the other VUI fields keep whatever they already
        /// held.
        /// </summary>
        public static void InitVUI(seq_parameter_set_rbsp_t sps )
        {
            sps.vui_seq_parameters.matrix_coefficients = 2;
        }
       
        /// <summary>
        /// Reads the VUI fields when vui_parameters_present_flag is set and does nothing otherwise.
        /// Each optional group is guarded by the flag read just before it, so flags and their
        /// groups must stay paired in this order. Always returns 0.
        /// </summary>
        public  static int ReadVUI(Bitstream s, seq_parameter_set_rbsp_t sps)
        {
            int retValue = 0;
            if (sps.vui_parameters_present_flag != 0)
            {
               sps.vui_seq_parameters.aspect_ratio_info_present_flag =  VLC.u_1("VUI: aspect_ratio_info_present_flag", s);
               if (sps.vui_seq_parameters.aspect_ratio_info_present_flag != 0)
               {
                   sps.vui_seq_parameters.aspect_ratio_idc = (UInt32) VLC.u_v(8,"VUI: aspect_ratio_idc", s);
                   // Only aspect_ratio_idc 0xFF is followed by explicit 16-bit sar_width and
                   // sar_height; other values carry no extra fields.
                   if (0xFF == sps.vui_seq_parameters.aspect_ratio_idc)
                   {
                       sps.vui_seq_parameters.sar_width = (UInt32) VLC.u_v(16, "VUI: sar_width", s);
                       sps.vui_seq_parameters.sar_height = (UInt32) VLC.u_v(16, "VUI: sar_height", s);
                   }
               }
               sps.vui_seq_parameters.overscan_info_present_flag =  VLC.u_1("VUI: overscan_info_present_flag", s);
               if (sps.vui_seq_parameters.overscan_info_present_flag != 0)
               {
                   sps.vui_seq_parameters.overscan_appropriate_flag = VLC.u_1("VUI: overscan_appropriate_flag", s);
               }
               sps.vui_seq_parameters.video_signal_type_present_flag = VLC.u_1("VUI: video_signal_type_present_flag", s);
               if (sps.vui_seq_parameters.video_signal_type_present_flag != 0)
               {
                   sps.vui_seq_parameters.video_format = VLC.u_v(3, "VUI: video_format", s);
                   sps.vui_seq_parameters.video_full_range_flag = VLC.u_1("VUI: video_full_range_flag", s);
                   sps.vui_seq_parameters.colour_description_present_flag = VLC.u_1("VUI: color_description_present_flag", s);
                   if (sps.vui_seq_parameters.colour_description_present_flag != 0)
                   {
                       sps.vui_seq_parameters.colour_primaries = (UInt32) VLC.u_v(8, "VUI: colour_primaries", s);
                       sps.vui_seq_parameters.transfer_characteristics = (UInt32) VLC.u_v(8, "VUI: transfer_characteristics", s);
                       sps.vui_seq_parameters.matrix_coefficients = (UInt32) VLC.u_v(8, "VUI: matrix_coefficients", s);
                   }
               }
               sps.vui_seq_parameters.chroma_location_info_present_flag = VLC.u_1("VUI: chroma_loc_info_present_flag", s);
               if (sps.vui_seq_parameters.chroma_location_info_present_flag != 0)
               {
                   sps.vui_seq_parameters.chroma_sample_loc_type_top_field = (UInt32) VLC.ue_v( "VUI: chroma_sample_loc_type_top_field", s);
                   sps.vui_seq_parameters.chroma_sample_loc_type_bottom_field = (UInt32) VLC.ue_v("VUI: chroma_sample_loc_type_bottom_field", s);
               }
               sps.vui_seq_parameters.timing_info_present_flag = VLC.u_1("VUI: timing_info_present_flag", s);
               if(sps.vui_seq_parameters.timing_info_present_flag != 0)
               {
                   // Both timing fields are 32 bits wide and are stored as UInt32.
                   sps.vui_seq_parameters.num_units_in_tick = (UInt32) VLC.u_v(32, "VUI: num_units_in_tick", s);
                   sps.vui_seq_parameters.time_scale = (UInt32) VLC.u_v( 32, "VUI: time_scale", s);
                   sps.vui_seq_parameters.fixed_frame_rate_flag = VLC.u_1("VUI: fixed_frame_rate_flag", s);
               }
               sps.vui_seq_parameters.nal_hrd_parameters_present_flag = VLC.u_1("VUI: nal_hrd_parameters_present_flag", s);
               if (sps.vui_seq_parameters.nal_hrd_parameters_present_flag != 0)
               {
                   // Fills the HRD object allocated by the vui_seq_parameters_t constructor.
                   ReadHRDParameters(s, sps.vui_seq_parameters.nal_hrd_parameters);
               }
               sps.vui_seq_parameters.vcl_hrd_parameters_present_flag = VLC.u_1("VUI: vcl_hrd_parameters_present_flag", s);
               if (sps.vui_seq_parameters.vcl_hrd_parameters_present_flag != 0)
               {
                   ReadHRDParameters(s, sps.vui_seq_parameters.vcl_hrd_parameters);
               }
               // low_delay_hrd_flag is present only if at least one HRD block was read.
               if (sps.vui_seq_parameters.nal_hrd_parameters_present_flag != 0 || sps.vui_seq_parameters.vcl_hrd_parameters_present_flag != 0)
               {
                   sps.vui_seq_parameters.low_delay_hrd_flag = VLC.u_1("VUI: low_delay_hrd_flag", s);
               }
               sps.vui_seq_parameters.pic_struct_present_flag = VLC.u_1("VUI: pic_struct_present_flag   ", s);
               sps.vui_seq_parameters.bitstream_restriction_flag = VLC.u_1("VUI: bitstream_restriction_flag", s);
               // The seven restriction fields are read only when bitstream_restriction_flag is
               // set.
               if (sps.vui_seq_parameters.bitstream_restriction_flag != 0)
               {
                   sps.vui_seq_parameters.motion_vectors_over_pic_boundaries_flag = VLC.u_1("VUI: motion_vectors_over_pic_boundaries_flag", s);
                   sps.vui_seq_parameters.max_bytes_per_pic_denom = (UInt32) VLC.ue_v("VUI: max_bytes_per_pic_denom", s);
                   sps.vui_seq_parameters.max_bits_per_mb_denom = (UInt32) VLC.ue_v("VUI: max_bits_per_mb_denom", s);
                   // Horizontal is read before vertical, matching the syntax order, although the
                   // field declarations list them the other way round.
                   sps.vui_seq_parameters.log2_max_mv_length_horizontal = (UInt32) VLC.ue_v("VUI: log2_max_mv_length_horizontal", s);
                   sps.vui_seq_parameters.log2_max_mv_length_vertical = (UInt32) VLC.ue_v("VUI: log2_max_mv_length_vertical", s);
                   sps.vui_seq_parameters.num_reorder_frames = (UInt32) VLC.ue_v("VUI: num_reorder_frames", s);
                   sps.vui_seq_parameters.max_dec_frame_buffering = (UInt32) VLC.ue_v("VUI: max_dec_frame_buffering", s);
               }
	    }
        return retValue;

    }
    
	
	/// <summary>
	/// Reads one HRD block into hrd. Returns -1 without reading past cpb_cnt_minus1 when that value
	/// is 32 or more, since each per-schedule array holds 32 entries; otherwise returns 0. Example:
	/// cpb_cnt_minus1 = 1 reads two sets of bit rate, CPB size and CBR flag.
	/// </summary>
	public static int ReadHRDParameters(Bitstream s, hrd_parameters_t hrd)
        {
            int retValue = 0;
	        hrd.cpb_cnt_minus1 = (UInt32) VLC.ue_v("VUI: cpb_cnt_minus1", s);
	        if (hrd.cpb_cnt_minus1 >= MAXIMUMVALUEOFcpb_cnt)
	        {
		        return -1;
	        }
	        hrd.bit_rate_scale = (UInt32) VLC.u_v(4, "VUI: bit_rate_scale", s);
	        hrd.cpb_size_scale = (UInt32) VLC.u_v(4, "VUI: cpb_size_scale", s);


	        for( UInt32 SchedSelIdx = 0; SchedSelIdx <= hrd.cpb_cnt_minus1; SchedSelIdx++) 
	        {
		        hrd.bit_rate_value_minus1[SchedSelIdx] = (UInt32) VLC.ue_v("VUI: bit_rate_value_minus1", s);
		        hrd.cpb_size_value_minus1[SchedSelIdx] = (UInt32) VLC.ue_v("VUI: cpb_size_value_minus1", s);
		        hrd.cbr_flag[SchedSelIdx] = (UInt32) VLC.u_1("VUI: cbr_flag", s);
	        }
	        // Each of the four length fields is 5 bits wide.
	        hrd.initial_cpb_removal_delay_length_minus1 = (UInt32) VLC.u_v(5, "VUI: initial_cpb_removal_delay_length_minus1", s);
	        hrd.cpb_removal_delay_length_minus1 = (UInt32) VLC.u_v(5, "VUI: cpb_removal_delay_length_minus1", s);
	        hrd.dpb_output_delay_length_minus1 = (UInt32) VLC.u_v(5, "VUI: dpb_output_delay_length_minus1", s);
	        hrd.time_offset_length = (UInt32) VLC.u_v(5, "VUI: time_offset_length", s);
            return retValue;
    }

    }
}
