namespace Nokia.Metadata
{
    /// <summary>
    /// Represents keys used in metadata. Separated for cleaner code and easier maintaining (for example changing key values, 
    /// if necessary).
    /// </summary>
    public class MetadataKeys
    {
        /// <summary>
        /// Key which is used to save brightness value metadata
        /// </summary>
        public const string BRIGHTNESS_KEY = "Brightness";

        /// <summary>
        /// Key which is used to save shadows value metadata
        /// </summary>
        public const string SHADOWS_KEY = "Shadows";

        /// <summary>
        /// Key which is used to save clarity value metadata
        /// </summary>
        public const string CLARITY_KEY = "Clarity";

        /// <summary>
        /// Key which is used to save colortone value metadata
        /// </summary>
        public const string COLORTONE_KEY = "Colortone";

        /// <summary>
        /// Key which is used to save vibrance and desaturation value metadata
        /// </summary>
        public const string VIBRANCE_AND_DESATURATION_KEY = "VibranceAndDesaturation";

        /// <summary>
        /// Key which is used to save effect value metadata
        /// </summary>
        public const string EFFECT_KEY = "Effect";

        /// <summary>
        /// Key which is used to save autofix value metadata
        /// </summary>
        public const string AUTOFIX_KEY = "Autofix";

        /// <summary>
        /// Key which is used to save blur type value metadata
        /// </summary>
        public const string BLUR_TYPE_KEY = "blurType";

        /// <summary>
        /// Key which is used to save blur level value metadata
        /// </summary>
        public const string BLUR_LEVEL_KEY = "blurLevel";

        /// <summary>
        /// Key which is used to save blur area value metadata
        /// </summary>
        public const string BLUR_AREA_KEY = "blurArea";

        /// <summary>
        /// Key which is used to save blur x value metadata
        /// </summary>
        public const string BLUR_X_KEY = "blurX";

        /// <summary>
        /// Key which is used to save blur y value metadata
        /// </summary>
        public const string BLUR_Y_KEY = "blurY";

        /// <summary>
        /// Key which is used to save blur width value metadata
        /// </summary>
        public const string BLUR_WIDTH_KEY = "blurWidth";

        /// <summary>
        /// Key which is used to save blur height value metadata
        /// </summary>
        public const string BLUR_HEIGHT_KEY = "blurHeight";

        /// <summary>
        /// Key which is used to save depth-of-field level value metadata
        /// </summary>
        public const string DOF_LEVEL_KEY = "dofLevel";

        /// <summary>
        /// Key which is used to save depth-of-field segmentation mask path value metadata
        /// </summary>
        public const string DOF_SEGMENTATION_MASK_PATH = "dofSegmentationMaskPath";

        /// <summary>
        /// Key which is used to save depth-of-field blur mode value metadata
        /// </summary>
        public const string DOF_BLUR_MODE = "dofBlurMode";

        /// <summary>
        /// Key which is used to save depth-of-field image width value metadata
        /// </summary>
        public const string DOF_WIDTH = "dofWidth";

        /// <summary>
        /// Key which is used to save depth-of-field image height value metadata
        /// </summary>
        public const string DOF_HEIGHT = "dofHeight";

        /// <summary>
        /// Key which is used to save depth-of-field segmentation value metadata
        /// </summary>
        public const string DOF_PITCH = "dofPitch";

        /// <summary>
        /// Key which is used to save depth-of-field mask value metadata
        /// </summary>
        public const string DOF_MASK = "dofMask";

        /// <summary>
        /// Key which is used to save roi angle value metadata
        /// </summary>
        public const string ROI_ANGLE = "roiAngle";

        /// <summary>
        /// Key which is used to save roi center x value metadata
        /// </summary>
        public const string ROI_CENTER_X = "roiCenterX";

        /// <summary>
        /// Key which is used to save roi cente y value metadata
        /// </summary>
        public const string ROI_CENTER_Y = "roiCenterY";

        /// <summary>
        /// Key which is used to save roi width value metadata
        /// </summary>
        public const string ROI_WIDTH = "roiWidth";

        /// <summary>
        /// Key which is used to save roi height value metadata
        /// </summary>
        public const string ROI_HEIGHT = "roiHeight";

        /// <summary>
        /// Key which is used to save ColorPop metadata
        /// </summary>
        public const string COLORPOP_KEYS = "colorPopDcKeys";
    }
}
