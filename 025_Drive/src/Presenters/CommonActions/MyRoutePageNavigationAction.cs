/*
 * Run with an incoming navigation URI: if a protocol handler exists for it, the whole back stack
 * is cleared when the parsed "view" parameter is "myroute", and the commute edit state is reset to
 * None for any handled URI. A URI with no handler changes nothing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.ProtocolHandlers;

#endregion Using Directives

namespace Drive.Presenters.CommonActions
{
    public class MyRoutePageNavigationAction
    {
        public static void CheckAndRemoveBackEntries(Uri uri)
        {
            var protocolHandler = ProtocolManager.GetProtocolHandler(uri.OriginalString);
            if (protocolHandler != null)
            {
                IDictionary<string, string> parsedParameters;
                var parameters = protocolHandler.TryParseParameters(out parsedParameters);
                // The dictionary returned by TryParseParameters is the one read here, not the out
                // value.
                if (parameters["view"] == "myroute")
                {
                    NavigationHelper.RemoveAllBackEntries();
                }

                ApplicationModel.Instance.CommuteEditInfo.SetCurrentEditState(CommuteEditInfo.EditState.None);
            }
        }
    }
}
