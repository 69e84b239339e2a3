/*
 * Sends a background ETA request whose body is the user profile frame followed by the caller's
 * request frame. The caller puts the bare protobuf request in Context and sets ActionID, and Send
 * then rebuilds Context before handing off to the base HTTP request. Each frame is built by
 * ProtoBufUtility.Serialize as a length-prefixed action id and a length-prefixed payload, and the
 * profile frame uses the id "profile".
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ProtoBuf;
using Alrovia.Foundation.Network;
using protocol = com.alrovia.framework.protocol;
using Alrovia.Service;


namespace BackgroundScheduledTaskAgent
{
    /// <summary>
    /// This is the class that handles requests
    /// </summary>
    public class HttpBgETARequest : HttpNetworkRequest
    {
        private const string HTTP_PREFIX = "http://";
        private const string COLON = ":";
        private const string SERVICE_PATH = "/resource-cserver/alrovia-server-pb";

        /// <summary>
        /// Id written into the request frame; it stays empty unless the caller sets it.
        /// </summary>
        public string ActionID { get; set; }

        // An identifier helping the receiver distinguish the request. 
        public int RequestID { get; set; }

        public HttpBgETARequest()
        {
            ActionID = String.Empty;
            // Stays -1 until the caller sets it; HorWETAHelper sets it and its handlers compare it
            // with the sender's id.
            RequestID = -1;
            Headers["ContentType"] = "application/x-www-form-urlencoded";
        }

        /// <summary>
        /// Sends the request.
        /// </summary>
        public override void Send()
        {
            // Context is replaced with the framed body, so it must hold only the bare request when
            // Send is called; a second call would wrap the already framed body again.
            AppendContext();
            base.Send();
        }

        /// <summary>
        /// Appends the context.
        /// </summary>
        private void AppendContext()
        {
            byte[] userProfileContext = GetUserProfileContext();
            byte[] requestContentContext = GetRequestContentContext();

            // Example: a 50-byte profile frame and a 30-byte request frame give an 80-byte
            // Context, with the profile first and the request starting at offset 50.
            Context = new byte[userProfileContext.Length + requestContentContext.Length];

            int offsetIndex = 0;

            //set profile context
            Buffer.BlockCopy(userProfileContext, 0, Context, offsetIndex, userProfileContext.Length);
            offsetIndex += userProfileContext.Length;

            //set request context
            Buffer.BlockCopy(requestContentContext, 0, Context, offsetIndex, requestContentContext.Length);
        }

        /// <summary>
        /// Gets the request content context.
        /// </summary>
        /// <returns></returns>
        private byte[] GetRequestContentContext()
        {
            // publiclyVisible is needed because ProtoBufUtility.Serialize reads the bytes through
            // GetBuffer, which otherwise throws; the stream wraps the current Context, so this
            // must run before AppendContext overwrites it.
            MemoryStream stream = new MemoryStream(Context, 0, Context.Length, writable: false, publiclyVisible: true);

            byte[] requestContentContext = ProtoBufUtility.Serialize(ActionID, stream);

            return requestContentContext;
        }

        /// <summary>
        /// Gets the user profile.
        /// </summary>
        /// <returns></returns>
        public protocol.ProtoUserProfile GetUserProfile()
        {
            protocol.ProtoUserProfile profile = new protocol.ProtoUserProfile();
            // Fields are copied one by one from the stored profile; when none is stored, an empty
            // profile is still serialized and sent.
            protocol.ProtoUserProfile  tileProfile = BackgroundTileHelper.LoadUserProfile();
            if (tileProfile != null)
            {
                profile.min = tileProfile.min;
                profile.userId = tileProfile.userId;
                profile.password = tileProfile.password;
                profile.eqpin = tileProfile.eqpin;
                profile.locale = tileProfile.locale;
                profile.region = tileProfile.region;
                profile.ssoToken = tileProfile.ssoToken;
                profile.guideTone = tileProfile.guideTone;
                profile.programCode = tileProfile.programCode;

                profile.product = tileProfile.product;
                profile.platform = tileProfile.platform;
                profile.device = tileProfile.device;
                profile.version = tileProfile.version;
                profile.buildNumber = tileProfile.buildNumber;

                profile.gpsType = tileProfile.gpsType;
                profile.audioFormat = tileProfile.audioFormat;
                profile.imageType = tileProfile.imageType;
                profile.audioLevel = tileProfile.audioLevel;
                profile.dataProcessType = tileProfile.dataProcessType;

                profile.screenWidth = tileProfile.screenWidth;
                profile.screenHeight = tileProfile.screenHeight;
                profile.deviceCarrier = tileProfile.deviceCarrier;
                profile.deviceID = tileProfile.deviceID;
                profile.macID = tileProfile.macID;

                profile.credentialType = tileProfile.credentialType;
                profile.credentialID = tileProfile.credentialID;
                profile.credentialValue = tileProfile.credentialValue;
                profile.credentialPassword = tileProfile.credentialPassword;

                profile.openUDID = tileProfile.openUDID;
                profile.ptnSource = tileProfile.ptnSource;
            }            
            return profile;
        }

        /// <summary>
        /// Gets the user profile context.
        /// </summary>
        /// <returns></returns>
        private byte[] GetUserProfileContext()
        {
            string actionId = "profile";
            // Serialize copies only stream.Length bytes from GetBuffer, so any unused capacity in
            // this stream's buffer is not sent.
            MemoryStream stream = new MemoryStream();
            Serializer.Serialize<protocol.ProtoUserProfile>(stream, GetUserProfile());

            byte[] profileContext = ProtoBufUtility.Serialize(actionId, stream);

            return profileContext;
        }
    }
}
