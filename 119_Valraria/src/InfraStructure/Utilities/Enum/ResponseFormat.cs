using System;

namespace Valraria.InfraStructure.Utilities.Enum
{
    public enum ResponseFormat
    {
        /// <summary>
        /// The service default is XML; JSON is chosen by adding &amp;format=json to the call.
        /// </summary>
        json, //The default response format is XML but can be changed to JSON by adding &format=json to your API call.
        xml, //The default response format is XML but can be changed to JSON by adding &format=json to your API call. 
        /// <summary>
        /// JSONP wraps the JSON body in a named callback function.
        /// </summary>
        jsonp, //Wraps the response in a named load function e.g. callback({"ok": true,..}).
    }
}
