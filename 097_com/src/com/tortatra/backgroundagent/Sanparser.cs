/*
 * Parses a SAN notification, delivered as separate header and body byte arrays, into one shared
 * SAN record, and sets Error to an SMS_ERR_* code. Call parse first: isAdressIsInSan,
 * getDatabasesNames and getSyncModes only read the san record that parse fills. Each sync entry is
 * stored as three strings, and the getters turn these back into database names or numeric sync
 * modes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using Logging;
namespace com.tortatra.backgroundagent
{
    class SanParser
    {
        private const string TAG = "SanParser - ";
        private SAN san = new SAN();
        /// <summary>
        /// Outcome of the last parse call, one of the SMS_ERR_* constants; it is reset to
        /// SMS_ERR_NONE at the start of each parse.
        /// </summary>
        public int Error;

        public class SAN
        {
            public int Version;
            public int UiMode;
            public int Initiator;
            public int NumSync;
            public int SessionId;
            public string ServerIdentifier;
            /// <summary>
            /// Each entry is {sync type as decimal text, three-byte field, URI}.
            /// </summary>
            public List<string[]> listSyncParam = new List<string[]>();
        };

        public const int UI_MODE_NOT_SPECIFIED = 0;
        public const int UI_MODE_BACKGROUND = 1;
        public const int UI_MODE_INFORMATIVE = 2;
        public const int UI_MODE_USER_INTERACTION = 3;
        public const int USER = 0;
        public const int SERVER = 1;
        public const int SMS_ERR_NONE = 0;
        public const int SMS_ERR_BAD_SIZE = 1;
        public const int SMS_ERR_EXTRACTING = 2;
        public const int SMS_ERR_BAD_SAN_VERSION = 3;
        public const int SMS_ERR_BAD_SERVER_URI = 4;

        public SAN GetSetSan
        {
            get { return san; }
            set { san = value; }
        }

        public void parse(byte[] a_Digest, byte[] a_Header, byte[] a_Body)
        {
            int i;
            int j = 0;
            Error = SMS_ERR_NONE;

            san.NumSync = 0;

            if (a_Header.Length < 8 || a_Body.Length < 6)
            {
                Error = SMS_ERR_BAD_SIZE;
                return;
            };

            // Version is header byte 0 shifted left two, OR'd with the unshifted top two bits of
            // byte 1. For example, byte 0 = 3 and byte 1 = 0x3F give 12 | 0 = 12 and pass; any bit
            // set under 0xC0 makes the value differ from 12.
            san.Version = ((a_Header[0] << 2) | ((a_Header[1]) & 0xc0));
            if (san.Version != 12)
            {
                Error = SMS_ERR_BAD_SAN_VERSION;
                return;
            };

            // UiMode is bits 4-5 of byte 1 and Initiator is bit 3. For example, 0x38 gives UiMode
            // 3 (UI_MODE_USER_INTERACTION) and Initiator 1 (SERVER).
            san.UiMode = ((a_Header[1] >> 4) & 0x03);
            san.Initiator = ((a_Header[1] >> 3) & 0x01);
            // Big-endian 16-bit value: bytes 0x12 and 0x34 give 0x1234.
            san.SessionId = (a_Header[5] << 8 | (a_Header[6] & 0xFF));

            int uriSize = a_Header[7];

            // The server identifier occupies bytes 8 to 8+uriSize-1, so this check keeps the
            // GetString below inside the header.
            if (a_Header.Length < (uriSize + 8))
            {
                Error = SMS_ERR_BAD_SIZE;
                return;
            }

            try
            {
                san.ServerIdentifier = Encoding.UTF8.GetString(a_Header, 8, uriSize);

                // The high nibble of body byte 0 gives the entry count, so at most 15 entries are
                // read.
                san.NumSync = (a_Body[0] >> 4) & 0xF;

                int index = 0;
                int url_len;
                for (i = 0; i < san.NumSync; i++)
                {
                    // An entry starting at index uses bytes index+1 through index+5 before its
                    // URI: type nibble, three-byte field, then URI length.
                    if (a_Body.Length < index + 6)
                    {
                        Error = SMS_ERR_BAD_SIZE;
                        return;
                    }
                    String[] listSync = new string[3];
                    j = 0;
                    // Type nibble 6 becomes the text "206".
                    listSync[j] = ((a_Body[index + 1] >> 4) & 0xf) + 200 + "";
                    j++;
                    listSync[j] = Encoding.UTF8.GetString(a_Body, index + 2, 3);
                    url_len = a_Body[index + 5];
                    if (a_Body.Length < index + 6 + url_len)
                    {
                        Error = SMS_ERR_BAD_SIZE;
                        return;
                    }
                    j++;
                    listSync[j] = Encoding.UTF8.GetString(a_Body, index + 6, url_len);
                    // An entry spans 5+url_len bytes after index. For example, url_len 4 covers
                    // bytes 1..9, so the next entry's first byte is byte 10.
                    index += 5 + url_len;
                    san.listSyncParam.Add(listSync);
                }
            }
            catch(IOException)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "parse IOException");
                Error = SMS_ERR_EXTRACTING;
            }
        }

        /// <summary>
        /// Returns true when any entry's URI string is exactly "./Address". It stays false when no
        /// entries exist.
        /// </summary>
        public Boolean isAdressIsInSan()
        {
            Boolean isAddressInSAN = false;
            if (san.listSyncParam != null)
            {
                for (int i = 0; i < san.listSyncParam.Count; i++)
                {
                    string[] name = san.listSyncParam[i];
                    if (String.Compare(name[2], "./Address") == 0)
                    {
                        isAddressInSAN = true;
                    }
                }
            }
            return isAddressInSAN;
        }

        /// <summary>
        /// Returns the URIs in parse order, or null rather than an empty array when there are no
        /// entries.
        /// </summary>
        public string[] getDatabasesNames()
        {
            string[] databasesNames = null;
            if (san != null && san.listSyncParam != null && san.listSyncParam.Count > 0)
            {
                databasesNames = new string[san.listSyncParam.Count];
                for (int i = 0; i < san.listSyncParam.Count; i++)
                {
                    databasesNames[i] = san.listSyncParam[i][2];
                }
            }
            return databasesNames;
        } 

        /// <summary>
        /// Converts each stored "2xx" text back to a number, for example "206" to 206. Returns null
        /// when there are no entries.
        /// </summary>
        public int[] getSyncModes()
        {
            int[] mode = null;
            if (san != null && san.listSyncParam != null && san.listSyncParam.Count > 0)
            {
                mode = new int[san.listSyncParam.Count];
                for (int i = 0; i < san.listSyncParam.Count; i++)
                {
                    mode[i] = Convert.ToInt16(san.listSyncParam[i][0]);
                }
            }
            return mode;
        } 
    }
}
