/*
 * Checks H.264 NAL unit types and parses a sequence parameter set into an SPSInfo. MK_ParseSPS
 * checks the NAL type with IsSPS, hands the bytes to Parset.ProcessSPS, and then turns the decoded
 * macroblock counts into pixel sizes.
 */
using System;

namespace MediaHeaderParser
{
    public class H264
    {
        public class SPSInfo
        {
            public uint mWidth;
            public uint mHeight;
            public byte mProfileIndication;  // eg Main or Baseline
            public byte mProfileCompability; // constraint flags byte
            public byte mLevelIndication;
        };

        /// <summary>
        /// The low five bits of the first byte are the NAL unit type, so 0x67 &amp; 0x1f = 7
        /// passes. A null or empty array throws instead of returning false.
        /// </summary>
        public static bool IsSPS(byte[] aPS)
        {
            const int nal_sps = 7;
            if (nal_sps != ((aPS[0]) & 0x1f))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same test for type 8, so 0x68 passes.
        /// </summary>
        bool IsPPS(byte[] aPS)
        {
            const int nal_pps = 8;
            if (nal_pps != ((aPS[0]) & 0x1f))
            {
                return false;
            }

            return true;
        }

        #region Private Methods
        /// <summary>
        /// aLen becomes the index of the first comma plus one, or of the first semicolon if there
        /// is no comma. For example, "ab,cd" gives 3. The method returns false when neither is
        /// found.
        /// </summary>
        bool ExtractNextPS(char[] aPS, ref uint aLen, char[] aNext)
        {
            int s = 0;
            if (aPS == null)
            {
                return false;
            }

            string ss = new string(aPS);
            aLen = 0;
            s = ss.IndexOf(",");
            if (s >= 0)
            {
                aLen = (uint)(s + 1);
            }
            else
            {
                s = ss.IndexOf(";");
                if (s >= 0)
                {
                    aLen = (uint)(s + 1);
                }
                else
                {
                    aLen = 0;
                }
            }

            if (aLen <= 0) return false;
            return true;
        }
        #endregion

        public static int MK_ParseSPS(byte[] aSPS, uint aSPSLen, SPSInfo aInfo)
        {
            Parset.seq_parameter_set_rbsp_t sPS = null;
            if (aSPS != null && IsSPS(aSPS))
            {
                sPS = new Parset.seq_parameter_set_rbsp_t();
                if (!Parset.ProcessSPS(sPS, aSPS, (int)aSPSLen))
                    return ElvaZo.MKResult.MK_E_FAIL;
                // Dimensions are in 16-pixel macroblocks, so a value of 79 gives 80 * 16 = 1280.
                aInfo.mWidth = (sPS.pic_width_in_mbs_minus1 + 1) * 16;
                aInfo.mHeight = (sPS.pic_height_in_map_units_minus1 + 1) * 16;
                aInfo.mProfileIndication = (byte)sPS.profile_idc;
                // Byte 0 is the NAL header and byte 1 is profile_idc, so byte 2 holds the
                // constraint flags.
                aInfo.mProfileCompability = aSPS[2];
                aInfo.mLevelIndication = (byte)sPS.level_idc;
                sPS = null;
                return ElvaZo.MKResult.MK_S_OK;
            }
            else
            // invalid input
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }
        }
    }
}
