/*
 * Posts a token to the login-bridge endpoint with an empty body and without requiring
 * authorization, then judges the outcome from the redirect instead of the body. The constructor
 * fixes absolute success and error URLs under the mobile base URI. ProcessResponse buffers the
 * body into ResponseStream and marks success only for a 302 whose Location does not contain
 * ErrorUrl; in every other case it fills Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Ixnotia.Locker.Api;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Security
{
  public class GenerateOneCallSession : PostOperation
  {
    public enum TokenType { AtsToken, AactToken };

    public string SuccessUrl { get; set; }
    public string ErrorUrl { get; set; }
    public string Token { get; private set; }

		public GenerateOneCallSession(string token, ISession session)
      : base(Endpoints.LoginBridge, session)
		{
			if(String.IsNullOrEmpty(token))
				throw new ArgumentException("can't be null or Empty", "token");
      this.Token = token;
			// Both URLs are built as absolute strings, so ErrorUrl can later be matched as a
			// substring of the redirect Location.
			this.ErrorUrl = new Uri(session.ApiConfiguration.MobileLockerUriBase, "/registration/echoErrorData").AbsoluteUri;
			this.SuccessUrl = new Uri(session.ApiConfiguration.MobileLockerUriBase, "/app/checkSession").AbsoluteUri;
			this.RequiresAuthorization = false;
		}

		protected override string OperationPath
		{
			get { return String.Format("/commonLogin/igate_edam/controller.do"); }
		}

    protected override string GetUriQuery()
    {
			// The style parameter carries only the host of the mobile base URI, with no scheme or
			// path.
			return String.Format("tToken={0}&targetURL={1}&style={2}"
				, UrlHelper.Encode(this.Token)
				, UrlHelper.Encode(this.SuccessUrl)
				, UrlHelper.Encode(this.Session.ApiConfiguration.MobileLockerUriBase.Host));
     }

		protected override Task GetResponseStream(HttpWebResponse response)
		{
			// Returns a completed task and leaves the body unread, so that ProcessResponse can
			// copy it into ResponseStream itself.
			return Task.Delay(0);
		}

		protected override async Task ProcessResponse(HttpWebResponse response)
		{
			this.ResponseStream = new MemoryStream();
			using(var responseStream = response.GetResponseStream())
				responseStream.CopyTo(this.ResponseStream);
			this.ResponseStream.Position = 0;
			string responseBody = "";
			using(var responseReader = new StreamReader(this.ResponseStream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: true, bufferSize: 1024 * 100, leaveOpen: true))
				responseBody = await responseReader.ReadToEndAsync();
			// The reader was created with leaveOpen, so the buffer survives here and is rewound
			// for later readers of ResponseStream.
			this.ResponseStream.Position = 0;
			/* Get the response Query */
			var queryResponse = SimpleQueryString.Parse(responseBody);

			bool succeeded = false;
			Error error = new Error();
			if((int)response.StatusCode == 302)
			{
				string newLocation = response.Headers["location"];
				// A Location such as ErrorUrl followed by ?errorCode=...&errorDescription=...
				// counts as failure; any other redirect target counts as success.
				if(newLocation.Contains(this.ErrorUrl))
				{
					/* Get the redirect query and check for error code */
					SimpleQueryString queryRedirect = SimpleQueryString.Parse(newLocation);
					if(queryRedirect.ContainsKey("errorCode"))
					{
						error.Code = queryRedirect["errorCode"];
						error.Message = queryRedirect["errorDescription"];
					}
					else
					{
						error.Code = null;
						error.Message = String.Format("Unknown Error (1) : {0}", this.GetType().FullName);
					}
				}
				else
				{
					succeeded = true;
				}
			}
			else
			{
					// Any status other than 302, including 200, is a failure, and no error code is
					// set on this path.
					error.Message = String.Format("Unknown Error (2) : {0}", this.GetType().FullName);
			}
			this.Succeeded = succeeded;
			if(!succeeded)
				this.Error = error;
		}
		protected override Stream GetDataStreamToSend()
		{
			return new MemoryStream();
		}

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.None;
		}
  }
}
