using Valraria.InfraStructure.ValrariaApi.Common;
using Valraria.InfraStructure.Utilities.Enum;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Valraria.InfraStructure.Utilities
{
	/// <summary>
	/// This class provides functions for building request signatures.
	/// </summary>
	public class BuildRequestUrl
	{
		/// <summary>
		/// Provides a valid Oauth request string to the calling methods.
		/// </summary>
		/// <param name="parameters">The parameters to use for the request.</param>
		/// <param name="type">The type of call that will be made using the results for this method.</param>
		/// <param name="httpMethod">The HTTP transport that will be used.</param>
		/// <returns>A valid Oauth request string.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1507:UseNamedArgumentsWhenCallingMethodsWithManyOptionalParameters", Justification = "Parameters not called out in this call are optional.")]
		public static string GetRequestUrl(Dictionary<string, string> parameters, OAuthMessageType type = OAuthMessageType.Other, string httpMethod = "GET")
		{
			// Only forwards to the OAuth builder; the defaults are the Other message type and GET.
			return OAuth.GenericUrlBuilder(parameters, type, httpMethod);
		}
	}
}
