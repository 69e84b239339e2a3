/*
 * Builds a localized toast text for a connected accessory: a template from the supplied resource
 * manager is filled with the display name matching the device type, and types without a name get
 * an empty string.
 */
using System.Resources;

namespace LordaDex
{
    public class GearDeviceUtils
    {
        /// <summary>
        /// Members take the default values 0 to 8 in declared order. PRECIOUS and UNKNOWN have no
        /// name resource, so they yield an empty message.
        /// </summary>
        public enum GEAR_DEVICE_TYPE_OBA_WINPRT
        {
            GEAR_DEVICE_TYPE_KUIKKA,
            GEAR_DEVICE_TYPE_PELTORI,
            GEAR_DEVICE_TYPE_MARLEY,
            GEAR_DEVICE_TYPE_HENDRIX,
            GEAR_DEVICE_TYPE_GURU,
            GEAR_DEVICE_TYPE_AMANDA,
            GEAR_DEVICE_TYPE_ANGEL,
            GEAR_DEVICE_TYPE_PRECIOUS,
            GEAR_DEVICE_TYPE_UNKNOWN
        }

        public string GetToastMessge(GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType, ResourceManager resourceManager, System.Globalization.CultureInfo resourceCulture)
        {
            // The template is fetched on every call, even when the default branch later discards
            // it. Both lookups use the same culture, so the template and the name stay in one
            // language.
            string result = resourceManager.GetString("NLNokiaDeviceHubConnectedToastText", resourceCulture);

            // Each named case passes one name string as the only format argument. For example,
            // PELTORI inserts the Peltori name resource into the template. The case order need not
            // follow the enum order.
            switch (devType)
            {
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_KUIKKA:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubNokiaReactionAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubPeltoriAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubHendrixAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubMarleyAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubGuruAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubAmandaAccessoryNameText", resourceCulture));
                    break;
                case GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL:
                    result = string.Format(result, resourceManager.GetString("NLNokiaDeviceHubAngelAccessoryNameText", resourceCulture));
                    break;
                // Reached by PRECIOUS, by UNKNOWN and by any integer cast to the enum outside the
                // declared values. These callers get an empty string rather than an unfilled
                // template.
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
    }
}
