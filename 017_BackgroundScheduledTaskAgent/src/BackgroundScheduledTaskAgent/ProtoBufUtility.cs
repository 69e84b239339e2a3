using System;
using System.Text;
using System.IO;
using Alrovia.Service;

namespace BackgroundScheduledTaskAgent
{    
    /// <summary>
    /// This class is used to get or extract protobuf serializations action id and the bytes linked with
    /// </summary>
    public class ProtoBufUtility
    {
         

        /// <summary>
        /// Serializes the specified action id.
        /// </summary>
        /// <param name="actionId">The action id.</param>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static byte[] Serialize(string actionId, MemoryStream stream)
        {
            // Each block is laid out as a 4-byte id length, the UTF-8 id bytes, a 4-byte payload
            // length, then the payload.
            int length = (int)stream.Length;

            // Sizing uses the character count of actionId, so it only matches the UTF-8 byte count
            // for single-byte characters; for "GET_ETA" and a 20-byte payload this gives 20 + 7 +
            // 8 = 35.
            byte[] result = new byte[stream.Length + actionId.Length + 8];

            int offset = 0;

            DataUtil.writeInt(result, actionId.Length, offset);
            offset += 4;

            byte[] actionIdbytes = Encoding.UTF8.GetBytes(actionId);
            Buffer.BlockCopy(actionIdbytes, 0, result, offset, actionIdbytes.Length);
            offset += actionIdbytes.Length;

            DataUtil.writeInt(result, length, offset);
            offset += 4;

            if (length != 0)
            {
                // GetBuffer may be longer than the data, so only the first length bytes are
                // copied.
                Buffer.BlockCopy(stream.GetBuffer(), 0, result, offset, length);
            }
            
            return result;
        }

        /// <summary>
        /// Gets the action id.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static string GetActionId(byte[] source, ref int offset)
        {
            string actionId;

            // At least four bytes must remain for the length prefix; otherwise an empty id is
            // returned and offset is left unchanged.
            if (source == null || offset < 0 || offset > source.Length - 4)
            {
                return String.Empty;
            }

            int length = 0;
            length = DataUtil.readInt(source, offset);
            offset = offset + 4;

            try
            {
                // On a bad length the decode throws and offset stays just past the prefix, with an
                // empty id returned.
                actionId = Encoding.UTF8.GetString(source, offset, length);
                offset = offset + length;
            }
            catch
            {
                actionId = String.Empty;
            }

            return actionId;
        }

        /// <summary>
        /// Gets the proto data.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static byte[] GetProtoData(byte[] source, ref int offset)
        {
            if (source == null || offset < 0 || offset > source.Length - 4)
            {
                return null;
            }

            int length = 0;
            length = DataUtil.readInt(source, offset);
            offset = offset + 4;

            // A negative length or one past the end of the array returns null instead of reading
            // out of range; offset has already moved past the prefix.
            if (length < 0 || length > source.Length - offset)
            {
                return null;
            }

            byte[] protoData = new byte[length];
            Buffer.BlockCopy(source, offset, protoData, 0, length);
            offset = offset + length;

            return protoData;
        }
    }
}
