using System;
using System.Linq;

namespace Nokia.Beamer.Components.Camera
{
    /// <summary>
    /// A compilation of the GUID keys used for the custom extensions in Nokia's Lumia 
    /// CameraCaptureSequence class
    /// </summary>
    public static class NokiaCaptureProperties
    {
        /// <summary>
        /// Gets a GUID that can be used to enable the Nokia specific Auto-Focus feature.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Set by default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableAutoFocusKey"] = "on";
        /// </value>
        public static Guid EnableAutoFocusGUID
        {
            // Each getter parses its string into a new Guid on every read. Because Guid is a value
            // type, every caller gets its own copy and cannot change the key seen by others. The
            // hex text must stay exactly as written, since any changed digit yields a different
            // key. A malformed string would throw FormatException only when the property is read,
            // not when the class is loaded.
            get { return new Guid("A167923A-8A7C-4A39-9E2C-2F9A62F20CC5"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the Nokia specific Multi-pass feature.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Set by default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableMultipassKey"] = "on";
        /// </value>
        public static Guid EnableMultipassGUID
        {
            get { return new Guid("668ED19B-AEDE-4F79-B7A0-64364E0C5246"); }
        }


        /// <summary>
        /// Gets a GUID that can be used to higher the spatial noise filtering level on the YUV buffer.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Set by default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableBM3DKey"] = "off";
        /// </value>
        public static Guid EnableBM3DGUID
        {
            get { return new Guid("FD6FF72A-8D5B-465B-8BA0-8F944C33B785"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the sharpening filter level.
        /// </summary>
        /// <value>
        /// Supported key names: "low"/"medium"/"high".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["SharpeningFilterKey"] = "high";
        /// </value>
        public static Guid SharpeningFilterGUID
        {
            get { return new Guid("8481FE29-99C2-4308-9410-CF38313C07EF"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the chroma filter level.
        /// </summary>
        /// <value>
        /// Supported key names: "low"/"medium"/"high".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["ChromaNoiseFilterKey"] = "medium";
        /// </value>
        public static Guid ChromaNoiseFilterGUID
        {
            get { return new Guid("02A13F44-F5DE-48B3-AC57-23B65E418914"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the color enhancer level.
        /// </summary>
        /// <value>
        /// Supported key names: "low"/"medium"/"high".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableVibranceKey"] = "low";
        /// </value>
        public static Guid EnableVibranceGUID
        {
            get { return new Guid("7DCAF1EE-191A-4326-AC3C-B04E98077CD8"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the Red Eye Removal.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Set by default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableRedEyeRemovalKey"] = "on";
        /// </value>
        public static Guid EnableRedEyeRemovalGUID
        {
            get { return new Guid("D6E41F71-84D2-47FE-95AD-033BF8921A04"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the JPEG encoding of the high quality
        /// PHOTO stream.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable" (Set by default).
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableJpegEncodingKey"] = "on";
        /// </value>
        public static Guid EnableJpegEncodingGUID
        {
            get { return new Guid("F5AD2768-5E52-420C-8A63-3926C7A74C11"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the Multiframe support in Nokia camera.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable" (Set by default).
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["MultiframeEnableKey"] = "on";
        /// </value>
        public static Guid MultiframeEnableGUID
        {
            get { return new Guid("5E53A348-458D-447A-A8E7-745A2666B802"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the MultiframeNumOfRawBuffers value.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_NUM_OF_BUFFERS
        /// Example: EnableFunctionKey.Properties["MultiframeNumOfRawBuffersKey"] = num_frames;
        /// </value>
        public static Guid MultiframeNumOfRawBuffersGUID
        {
            get { return new Guid("02E5D4C4-E494-428C-944F-51A2CDE1348A"); }
        }


        /// <summary>
        /// Gets a GUID that can be used to set the MultiframeCaptureMode value.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_MODE
        /// Supported values: CP_NCAPTURE_PROP_MULTIFRAME_MODE_BURST,
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_MODE_AUTOEV_3FRAMES,
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_MODE_FLASH_NOFLASH_2FRAMES,
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_MODE_AUTOEV_3FRAMES_FLASH_1FRAME,
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_MODE_AUTOEV_3FRAMES_FLASH_NOFLASH_2FRAMES
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_MODE_FOCUS_SWEEP,
        ///                   CP_NCAPTURE_PROP_MULTIFRAME_SEQUENTIAL_FILL_BUFFERS
        /// Example: EnableFunctionKey.Properties["MultiframeSetCaptureModeKey"] = CP_NCAPTURE_PROP_MULTIFRAME_MODE_AUTOEV_3FRAMES;
        /// </value>
        public static Guid MultiframeSetCaptureModeGUID
        {
            get { return new Guid("6EE8506A-956E-4E51-90E4-31161CDA4F9E"); }
        }

        /// <summary>
        /// The members take consecutive integers from Burst = 0, so AutoEV3Frames is 1 and
        /// SequentialFillBuffers is 6. This is the same order as the modes listed for
        /// MultiframeSetCaptureModeGUID. Inserting or reordering a member changes the number of
        /// every member after it.
        /// </summary>
        public enum MultiframeMode
        {
            Burst = 0,
            AutoEV3Frames,
            FlashNoFlash2Frames,
            AutoEV3FramesFlash1Frame,
            AutoEV3FramesFlashNoFlash2Frames,
            FocusSweep,
            SequentialFillBuffers
        }


        /// <summary>
        /// Gets a GUID that can be used to set the MultiframeTargetFramerate value.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_TARGET_FRAMERATE 
        /// Example: EnableFunctionKey.Properties["MultiframeSetTargetFramerateKey"] = actual_framerate_that_platform_does_not_support
        /// </value>
        public static Guid MultiframeSetTargetFramerateGUID
        {
            get { return new Guid("6D2CD9F5-96BF-4A01-90DE-1951DC41FAC9"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to trigger progammed buffer filling.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_FILL_BUFFER
        /// Example: EnableFunctionKey.Properties["MultiframeFillBufferKey"] = (UINT32)(2^(buffer_num))
        ///          Multiple buffers can be filled during one frame's capture time by setting up the 
        ///          binary bit OR operation where multiple bits are programmed high.
        ///          This property must be set before capture.
        ///          For ex. if buffer_num = 0,1,2, then bit0 | bit1 | bit2 = 1 | 2 | 4 = 7
        /// </value>
        public static Guid MultiframeFillBufferGUID
        {
            // Each buffer is one bit of the mask, 1 << buffer_num. Buffers 1 and 3 give 2 | 8 =
            // 10, and buffers 0 to 3 give 1 | 2 | 4 | 8 = 15.
            get { return new Guid("8FC0A28D-FA80-44E4-A4F1-6BDC18246715"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to Read out the buffer depending on the capture mode.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_SELECT_BUFFER
        /// Example: EnableFunctionKey.Properties["MultiframeSelectBufferKey"] = actual_buffer_num.
        ///          This property can be set during or after capture.
        ///          In FLASH_NOFLASH_2FRAMES mode, only the buffer_num of 1 and 0 can be read out.
        ///          Requesting buffer_num of 0 will read flash frame, while setting buffer_num of 1
        ///          will read no-flash frame.
        ///          In AUTOEV_3FRAMES_FLASH_1FRAME mode, only the buffer_num of 1 and 2 can be read out.
        ///          Requesting buffer_num of 0 will result in error. 
        ///          Buffer of 1 is low AEV frame and buffer of 2 is high AEV frame.
        ///          In AUTOEV_3FRAMES_FLASH_NOFLASH_2FRAMES mode, only the buffer_num of 1~4 can be read out.
        ///          Requesting buffer_num of 0 will result in error. 
        ///          Buffer of 1 is low AEV flash frame, buffer of 2 is high AEV flash frame, buffer of 3 is low
        ///          AEV no-flash frame and buffer of 4 is high AEV no-flash frame
        /// </value>
        public static Guid MultiframeSelectBufferGUID
        {
            // Which buffer numbers are valid depends on the mode set through
            // MultiframeSetCaptureModeGUID. Among the modes described above, 0 is readable only in
            // FLASH_NOFLASH_2FRAMES.
            get { return new Guid("9003ED43-878F-4103-B538-5C6DDD58F85E"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the programmed buffer filling.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_FILL_BURST
        /// Example: EnableFunctionKey.Properties["MultiframeFillBurstKey"] = 1.
        ///          This property should be set to 1 when buffers are being filled using fill-buffer
        ///          buffer mask. BURST capture mode is not sensitive to this property since)
        ///          all buffers are filled in BURST mode. 
        /// </value>
        public static Guid MultiframeFillBurstGUID
        {
            get { return new Guid("C67FCAA1-5C85-4DA4-A514-E7526031FD94"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to get the status of the buffer multi-frame buffer availability.
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_STATUS
        /// Values: CP_NCAPTURE_PROP_MULTIFRAME_UNINITIALIZED = 0 MULTI FRAME feature is uninitialized
        ///         CP_NCAPTURE_PROP_MULTIFRAME_INITIALIZED = 1  MULTI FRAME feature is initialized
        ///         CP_NCAPTURE_PROP_MULTIFRAME_CAPTURING = 2  MULTI FRAME capturing is in progress
        ///         CP_NCAPTURE_PROP_MULTIFRAME_CAPTURED = 3  MULTI FRAME captured all frames
        ///         CP_NCAPTURE_PROP_MULTIFRAME_READING = 4   MULTI FRAME capture buffer is being read
        /// Example: EnableFunctionKey.Properties["MultiframeStatusKey"] = CP_NCAPTURE_PROP_MULTIFRAME_INITIALIZED;
        /// </value>
        public static Guid MultiframeStatusGUID
        {
            get { return new Guid("65F37202-18C3-4D29-8476-CBFE039BA902"); }
        }

        /// <summary>
        /// Uninitialized through Reading take 0 to 4, matching the numeric status values listed for
        /// MultiframeStatusGUID. Keep the explicit 0 and this order so that casting a status number
        /// from 0 to 4 to this type gives the state the list names for it.
        /// </summary>
        public enum MultiframeState
        {
            Uninitialized = 0,
            Initialized,
            Capturing,
            Captured,
            Reading
        }


        /// <summary>
        /// Gets a GUID that can be used to set or get the captured MULTIFRAME YUV resolution
        /// </summary>
        /// <value>
        /// Type: CP_NCAPTURE_PROP_MULTIFRAME_YUV_RESOLUTION
        /// Default value: CP_NCAPTURE_PROP_MULTIFRAME_YUV_RESOLUTION_4_3
        ///                Pixel resolutions for CP_NCAPTURE_PROP_MULTIFRAME_YUV_RESOLUTION_* are below table.
        ///                16:9 : 1280x720 (720p)
        ///                  4:3 : 1024x768 (768p)
        /// Example: EnableFunctionKey.Properties["MultiframeYUVResolutionKey"] = CP_NCAPTURE_PROP_MULTIFRAME_YUV_RESOLUTION_16_9;
        /// </value>
        public static Guid MultiframeYUVResolutionGUID
        {
            // At 1280x720, 16:9 gives 921,600 pixels per frame, against 786,432 for the default
            // 4:3 at 1024x768. Switching to 16:9 therefore means about 17% more pixels per
            // captured frame.
            get { return new Guid("A801F61E-CC6D-47AB-AF86-6840934AC277"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to keep the Preview stream running while a picture
        /// is taken.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable" (Set by default).
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["KeepStillStreamingKey"] = "on";
        /// </value>
        public static Guid KeepStillStreamingGUID
        {
            get { return new Guid("D6E6D599-8E5D-4824-963A-727FEB7E6F29"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the thumbnail bitmap to be added to the 
        /// captured JPEG meta-data.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Set by default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["ThumbnailsKey"] = "on";
        /// </value>
        public static Guid ThumbnailsKeyGUID
        {
            get { return new Guid("5B7384A2-0B69-41E0-9CDD-B5B983C87DBD"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the thumbnail bitmap to be added to the 
        /// captured JPEG meta-data.
        /// </summary>
        /// <value>
        /// Supported key names: "ThumbnailsKey"
        /// Supported values: "on" (Set by default)
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["ThumbnailsValueOnKey"] = "on";
        /// </value>
        public static Guid ThumbnailsValueOnGUID
        {
            get { return new Guid("063B2084-099A-4951-8033-5A8A4DF17157"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to disable the thumbnail bitmap being added to the 
        /// captured JPEG meta-data.
        /// </summary>
        /// <value>
        /// Supported key names: "ThumbnailsKey"
        /// Supported values: "off"
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["ThumbnailsValueOffKey"] = "off";
        /// </value>
        public static Guid ThumbnailsValueOffGUID
        {
            get { return new Guid("C7CCB569-D7C4-416B-9F7B-E98ADDD3D182"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the camera payload digital zoom level.
        /// </summary>
        /// <value>
        /// Unsigned integer defining the level of zoom. 1.0 corresponds to 1000.
        /// Only values above 1000 are supported.          
        /// Supported key names: "enable" (Set by default) or "disable".        
        /// Supported values: Only values above 1000 are supported
        /// value of 1000 corresponds to 1x zoom.
        /// 
        /// Note: This feature currently only works with resolutions originated
        ///       from 4:3 YUV resolution on the sensor (ie 1552x1164).
        /// Example: EnableFunctionKey.Properties["DigitalZoomKey"] = 2000;
        /// </value>
        public static Guid DigitalZoomGUID
        {
            // Guid parsing ignores the case of hex digits, so this lowercase string gives the same
            // value as its uppercase form and compares equal to it. For the zoom value, 1000 means
            // 1x, so 1500 asks for 1.5x and 2000 for 2x.
            get { return new Guid("e0b29f39-5589-46d4-8496-c7b40bded5ca"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the additional dual capture mode
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable".
        /// Supported values: "on" or "off".(Set to "off" by default)
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableDualCaptureKey"] = "off";
        /// </value>
        public static Guid EnableDualCaptureGUID
        {
            get { return new Guid("BE405E4F-4654-421E-9227-EFBCD6D6097D"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to set the downscaler resolution
        /// </summary>
        /// <value>
        /// Type of the value: UINT16
        /// Example: EnableFunctionKey.Properties["DownscalerResolutionGUID"] = 1280;
        /// </value>
        public static Guid DownscalerResolutionGUID
        {
            // A UINT16 holds 0 to 65535, so widths such as 1280 fit, but nothing above 65535 can
            // be expressed.
            get { return new Guid("C51EBBE1-4932-4626-B8D7-CF638EFB9440"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the additional dual JPEG stream
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable".
        /// Supported values: "on" or "off".(Set to "off" by default)
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableDualJpegStreamKey"] = "off";
        /// </value>
        public static Guid EnableDualJpegStreamGUID
        {
            get { return new Guid("D631ABA6-D3C3-4AF1-88AF-EDBF4A7FDD8D"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable support for the Nokia specific Facetracking.
        /// </summary>
        /// <value>
        /// Supported key names: "enable" or "disable" (Set by default).
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableFacetrackingKey"] = "off";
        /// </value>
        public static Guid EnableFacetrackingGUID
        {
            get { return new Guid("67704B03-95B8-4E66-B62F-5EF126238451"); }
        }

        /// <summary>
        /// Gets a GUID that can be used to enable the camera AMBR
        /// </summary>
        /// <value>
        /// Supported key names: "enable" (Default) or "disable".
        /// Supported values: "on" or "off".
        /// Type of the value: String
        /// Example: EnableFunctionKey.Properties["EnableAMBRKey"] = "off";
        /// </value>
        public static Guid EnableAMBRGUID
        {
            get { return new Guid("64253EC7-2DD6-4F2D-B8DA-FE461956542D"); }
        }

        public static Guid EnableHighQualityDefaultPipe
        {
            get { return new Guid("BBBD896A-EF48-4340-AD90-21B9074146F0"); }
        }

        #region Private Capture Properties

        // Used to set the sharpening strength value
        // Beware - Different phones may use different strength
        public static Guid LastAppliedSharpeningStrength
        {
            get { return new Guid("46A3549B-2728-4F43-A2C3-7BF5410AE1B0"); }
        }

        #endregion
    }
}
