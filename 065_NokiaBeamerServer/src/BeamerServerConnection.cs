/*
 * Connects a client through an injected server API. ConnectAsync fetches version info, reports an
 * expired version through an event, and otherwise creates a session and raises Connected. Any
 * failure raises ConnectFailed instead of throwing. The IsConnecting flag makes a second call made
 * during an attempt return null at once.
 */
using System;
using System.Threading.Tasks;
using SimpleJson;

namespace Nokia.Beamer.Server
{
	public class BeamerServerConnection : IBeamerServerConnection
	{
		public BeamerServerConnection(IBeamerServerAPI beamerServerAPI)
		{
			m_BeamerServerAPI = beamerServerAPI;
		}

		public bool IsConnecting { get; private set; }

		#region Events

		public event EventHandler Connected;
		public event ErrorEventHandler ConnectFailed;
		public event ApplicationVersionEventHandler BeamerServerAppVersionInfo;

		#endregion

		/// <summary>
		/// Connect to the server asynchronously
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public async Task<JsonObject> ConnectAsync(string appVersion)
		{
			// Stays null when the attempt is skipped, the version is expired, or a call throws.
			JsonObject sessionData = null;

			if (IsConnecting)
			{
				// If a connection attempt is already in progress, return without doing anything.
				return sessionData;
			}
			IsConnecting = true;

			try
			{
				var versionInfoMessage = await m_BeamerServerAPI.GetVersionInfoAsync(appVersion);

				var appVersionInfo = new ApplicationVersionInfo(versionInfoMessage);

				// An expired version never creates a session, so the caller gets null.
				if (appVersionInfo.CurrentStatus == Status.EXPIRED)
				{
					if(BeamerServerAppVersionInfo != null)
						BeamerServerAppVersionInfo(this, new ApplicationVersionEventArgs(appVersionInfo.CurrentStatus));
				}
				else
				{
					sessionData = await m_BeamerServerAPI.CreateSessionAsync();
					if (Connected != null)
					{
						Connected(this, null);
					}
				}
			}
			catch (Exception ex)
			{
				if (ConnectFailed != null)
				{
					ConnectFailed(this, new ErrorEventArgs("Connection failed", ex));
				}
			}
			finally
			{
				// Clearing the flag here lets a later attempt run, even after a failure.
				IsConnecting = false;
			}

			return sessionData;
		}


		/// <summary>
		/// Delete session in the server asynchronously
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public async Task DeleteSessionAsync(string session, string token)
		{
			await m_BeamerServerAPI.DeleteSessionAsync(session, token);
		}


		/// <summary>
		/// Add QR code to session asynchronously
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public async Task<bool> AddQRCodeToSession(string sessionUrl, string qrCode)
		{
			try
			{
				return await m_BeamerServerAPI.GrantSessionAsync(sessionUrl, qrCode);
			}
			catch (Exception)
			{
				// Any exception becomes false, the same result as a server refusal.
				return false;
			}
		}

		private readonly IBeamerServerAPI m_BeamerServerAPI;
	}
}
