/*
 * Keeps a POST subscription to a device's notification stream on localhost port 9000 and re-raises
 * what arrives as .NET events. Each chunk of content becomes a notificationEvent, and connection
 * changes become StateChanged. The URL is built from the username and device uuid, and the body
 * subscribes to every type of the devices event. When the stream is cancelled while connected, the
 * reader reports the disconnection and starts the same request again with the stored NCAServer;
 * stop clears the connected flag first, so a deliberate cancel does not restart it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace libnca
{
    public class NCANotificationHandlerEventArgs : EventArgs
{
   public NCANotificationHandlerEventArgs(string inContent)
   {
       Content = inContent;
   }

   public string Content { get; set; }
}
    public class NCANotificationStateChangeEventArgs : EventArgs
	{
	   public NCANotificationStateChangeEventArgs(bool inConnected)
	   {
	       Connected = inConnected;
	   }
	
	   public bool Connected { get; set; }
	}

	public class NotificationReader : ChunkedHttpReader
	{
		public event NotificationHandler notificationEvent;

		public event NotificationStateChangeHandler StateChanged;

		private string _username;

		private string _uuid;

		private bool _detailed;

		private bool _connected;

		private List<string>_peer_list;

		/// <summary>
		/// Kept from start so that a restart after cancellation can sign its request.
		/// </summary>
		private NCAServer _nca;

		public void clearPeers()
		{
			_peer_list.Clear();
		}

		public NotificationReader(
			string f_username,
			string f_uuid,
			bool f_detailed) : base("NotificationReader","POST", "localhost", 9000)
		{
			_detailed = f_detailed;
			_username = f_username;
			_uuid = f_uuid;
			addHeader("Content-Type", "application/json; charset=utf-8");
			_connected = false;
			_peer_list = new List<string>();
		}

		public void setUsername (string f_username)
		{
			_username = f_username;
			// If the reader is connected, this cancel makes _readerCanceled restart it with the
			// new username; otherwise the change applies from the next start.
			if (isRunning())
			{
				cancelReader();
		
			}
		}
		
		public void setUUID (string f_uuid)
		{
			_uuid = f_uuid;
			if (isRunning())
			{
				cancelReader();
		
			}		
		}
		
		public void setDetailed(bool f_detailed)
		{
			_detailed = f_detailed;
			if (isRunning())
			{
				cancelReader();
		
			}		
		}
		
		public bool isConnected()
		{
			return _connected;
		}

		public static string generateNotificationURL(string f_username,string f_uuid)
		{
			// For username "u1" and uuid "d1" this gives
			// /api/v1.0/users/u1/devices/d1/Notification.
			string url = "/api/v1.0/users/";
			url += f_username;
			url += "/devices/";
			url += f_uuid;
			url += "/Notification";
			return url;
		}
		
		public static string generateNotificationContent(bool f_detailed)
		{
			string content = "[{\"event\": \"devices\", \"data\": {\"types\": \"*\", \"subscribe\": \"True\", \"sub_types\": \"*\"} }]" ;
			return content;
		}
		protected override void _readerAction(string f_content)
		{
			// A handler must be attached before data arrives, since Invoke on a null event throws
			// NullReferenceException.
			notificationEvent.Invoke(this, new NCANotificationHandlerEventArgs(f_content));
		}

		protected override void _readerCanceled()
		{
			if (_connected)
			{
				_connected = false;
				// Restarts with the current username, uuid and stored NCAServer, so values changed
				// through the setters take effect here.
				StateChanged.Invoke(this, new NCANotificationStateChangeEventArgs(false));
		
				readerStart(generateNotificationURL(_username,_uuid),generateNotificationContent(_detailed),_nca);   
			}
		
		}
		
		public void start(NCAServer f_nca)
		{
			_nca = f_nca;
			readerStart(generateNotificationURL(_username, _uuid), generateNotificationContent(_detailed), f_nca);
		}
	
		public void  stop()
		{
			// Cleared before cancelling so that _readerCanceled sees false and does not restart
			// the stream.
			_connected = false;
		
			cancelReader();
		}
		
		protected override void _readerStateChanged(bool f_connected) 
		{
			// Stored before raising the event so handlers calling isConnected see the new value.
			_connected = f_connected;
			StateChanged.Invoke(this,new NCANotificationStateChangeEventArgs(f_connected));
		}

		public void addPeer(string f_peer_id)
		{
		}

		public void removePeer(string f_peer_id)
		{
		}
	}
}
