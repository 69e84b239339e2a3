using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
namespace lanmeVo.Parser
{
    public class CommonParser
    {
        /// <summary>
        /// This method is used to get a element value from a node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="nodeName"></param>
        /// <param name="nameSpaceName"></param>
        /// <returns></returns>
        public static string GetStringValue(XElement parentNode, string nodeName, XNamespace nameSpaceName)
        {
            string ret_strVal = "";
            try
            {
                // SingleOrDefault gives null when the element is missing, so reading Value throws.
                // Two or more matching elements also throw. Either case returns "" through the
                // catch.
                ret_strVal = parentNode.Elements(nameSpaceName + nodeName).Select(node => node).SingleOrDefault().Value;
                return ret_strVal;
            }
            catch (Exception e)
            {
                e.ToString();
                return ret_strVal;
            }
        }

        public static string GetStringValue(XElement parentNode, string nodeName)
        {
            string ret_strVal = "";
            try
            {
                ret_strVal = parentNode.Elements(nodeName).Select(node => node).SingleOrDefault().Value;
                return ret_strVal;
            }
            catch (Exception e)
            {
                e.ToString();
                return ret_strVal;
            }
        }

        /// <summary>
        /// This method is used to return boolean value for XML tag.
        /// It will return True, when the value of the XML tag is 'TRUE'
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="nodeName"></param>
        /// <param name="nameSpaceName"></param>
        /// <returns></returns>
        public static bool GetBooleanValue(XElement parentNode, string nodeName, XNamespace nameSpaceName)
        {
            // Case-insensitive, so "true" and "True" both count. Any other text, or a missing or
            // duplicate element, gives false.
            bool returnValue = (GetStringValue(parentNode, nodeName, nameSpaceName).ToUpper()).Equals("TRUE");
            return returnValue;
        }

        /// <summary>
        /// This method is used to return boolean value for XML tag.
        /// It will return True, when the value of the XML tag is 'TRUE'
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static bool GetBooleanValue(XElement parentNode, string nodeName)
        {
            bool returnValue = (GetStringValue(parentNode, nodeName).ToUpper()).Equals("TRUE");
            return returnValue;
        }

        public static double GetDoubleValue(XElement parentNode, string nodeName, XNamespace nameSpaceName)
        {
            double ret_double;
            CultureInfo enUS = new CultureInfo("en-US");
            // TryParse leaves ret_double at 0 on failure, so empty or bad text reads as 0. The
            // en-US culture fixes '.' as the decimal point whatever the phone's culture is, and
            // NumberStyles.Any also accepts thousands separators and currency signs. For example,
            // "1,234.5" parses as 1234.5.
            bool success = double.TryParse(CommonParser.GetStringValue(parentNode, nodeName, nameSpaceName), NumberStyles.Any, enUS, out ret_double);
            return ret_double;
        }

        public static int GetIntValue(XElement parentNode, string nodeName, XNamespace nameSpaceName)
        {
            int ret_int;
            // This parse uses the current culture, unlike the en-US double parse. A missing
            // element, non-numeric text or a value out of Int32 range all give 0.
            bool success = int.TryParse(CommonParser.GetStringValue(parentNode, nodeName, nameSpaceName), out ret_int);
            return ret_int;
        }
        
        /// <summary>
        /// This method is used to get the value from the Attribute Name for the given node
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public static string GetStringAttributeValue(XElement nodeName, string attributeName)
        {
            string ret_strVal = "";
            try
            {
                // A missing attribute gives null from Attribute, and reading Value then throws, so
                // "" is returned.
                ret_strVal = nodeName.Attribute(attributeName).Value;
                return ret_strVal;
            }
            catch (Exception)
            {
                return ret_strVal;
            }
        }

        public static bool GetBooleanAttributeValue(XElement nodeName, string attributeName)
        {
            // A missing attribute reads as false, since its value comes back as "".
            bool returnValue = (GetStringAttributeValue(nodeName, attributeName).ToUpper()).Equals("TRUE");
            return returnValue;
        }

        /// <summary>
        /// This method is used to get the Retirement Plan section title
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="sectionID"></param>
        /// <param name="nameSpaceName"></param>
        /// <returns></returns>
        public static string GetRetirementSectionTitle(XElement parentNode, string sectionID, XNamespace nameSpaceName)
        {
            string ret_strVal = "";
            try
            {
                // Any child without an "Id" attribute throws here, so on failure the section id
                // itself comes back as the title. A missing or duplicate match also ends in the
                // catch.
                ret_strVal = stringExtension.convertUniCodeEscapes(parentNode.Elements().Where(node => node.Attribute("Id").Value == sectionID).Select(node => node.Element(nameSpaceName + "SectionTitle")).SingleOrDefault().Value);
                return ret_strVal;
            }
            catch (Exception e)
            {
                e.ToString();
                return sectionID;
            }
        }

        /// <summary>
        /// This method is used to get the Retirement Plan Intro display text 
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="sectionID"></param>
        /// <param name="nameSpaceName"></param>
        /// <returns></returns>
        public static string GetRetirementSectionIntroText(XElement parentNode, string sectionID, XNamespace nameSpaceName)
        {
            string ret_strVal = "";
            try
            {
                // Unlike the title lookup, a failure here returns an empty string, not the section
                // id.
                ret_strVal = stringExtension.convertUniCodeEscapes(parentNode.Elements().Where(node => node.Attribute("Id").Value == sectionID).Select(node => node.Element(nameSpaceName + "SectionIntroText")).SingleOrDefault().Value);
                return ret_strVal;
            }
            catch (Exception e)
            {
                e.ToString();
                return ret_strVal;
            }
        }

        public static bool GetFirstNode(XElement parentNode, string nodeName, XNamespace nameSpaceName)
        {
            bool tmpVal = false;
            var pNode = parentNode.Parent;
            // Throws, not false, when the parent has no "user" child or more than one, because
            // Single needs exactly one. It also throws when parentNode has no parent.
            tmpVal = pNode.Elements("user").Select(node => node.Descendants(nameSpaceName + nodeName).Any()).Single();
            return tmpVal;
        }
    }

}
