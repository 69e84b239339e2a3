/*
 * Contract for turning protocol input into named string parameters, with any problems handed back
 * separately through the errors dictionary.
 */
using System.Collections.Generic;

namespace Drive.ProtocolHandlers {

    public interface IProtocolHandler {
        IDictionary<string, string> TryParseParameters(out IDictionary<string, string> errors);
    }

}
