/*
 * Reads the local server's status with a GET to /status on localhost port 9000 and reports it as
 * eServerStatus values. Each chunk of response text is searched for "Status: " followed by a
 * number, which is mapped to a status and stored, and every chunk raises statusStateChanged with
 * the current status. Static helpers map numeric codes to statuses and statuses to display text,
 * while isOnline and isError classify the last stored status.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Phone.Tasks;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Foundation;

namespace libnca
{
    public class NCAStatusEventArgs : EventArgs
    {
       public NCAStatusEventArgs(eServerStatus inCode)
       {
           Code = inCode;
       }

       public eServerStatus Code { get; set; }
    }

    public class StatusReader : ChunkedHttpReader
    {
        private eServerStatus _status;
        private int _code;

		public event StatusChangeHandler statusStateChanged;

		public StatusReader() :base("StatusReader","GET","localhost",9000) 
		{
            // Stays NCAStatusInvalid until a status line has been parsed.
            _status = eServerStatus.NCAStatusInvalid;
			_derived_class_name = "StatusReader";
		}

		public void start(NCAServer nca)
		{
			// Sends an empty string as the body, not null.
			readerStart("/status", "",nca);
		}

		public void stop()
		{
			cancelReader();
		}
		
		public eServerStatus getStatus()
		{
			return _status;
		}
		
		public bool isOnline()
		{
		    // Only NCAStatusConnected counts as online; NCAStatusRunning does not.
		    if (_status == eServerStatus.NCAStatusConnected)
                return true;
            return false;
		}
		
		public bool isError()
		{
			// NCAStatusConnected reaches the default branch and so, like Running and NotConnected,
			// is not an error.
			switch (_status)
			{
				case eServerStatus.NCAStatusInvalid:
				case eServerStatus.NCAStatusNotAuthorized:
				case eServerStatus.NCAStatusNeedUpdate:
				case eServerStatus.NCAStatusUnknownUser:
				case eServerStatus.NCAStatusUnknown:
					return true;
				case eServerStatus.NCAStatusRunning:
				case eServerStatus.NCAStatusNotConnected:
				default:
					return false;
			}
		}
		public static eServerStatus getStatusFromStatusCode(int f_code)
		{
			// Example: 101 gives NCAStatusConnected, while any code outside 0, 1 and 100 to 104,
			// such as 2 or 105, gives NCAStatusUnknown.
			switch (f_code)
			{
			case 0:
				return eServerStatus.NCAStatusInvalid;
			case 1:
				return eServerStatus.NCAStatusNotAuthorized;
			case 100:
				return eServerStatus.NCAStatusRunning;
			case 101:
				return eServerStatus.NCAStatusConnected;
			case 102:
				return eServerStatus.NCAStatusNotConnected;
			case 103:
				return eServerStatus.NCAStatusNeedUpdate;
			case 104:
				return eServerStatus.NCAStatusUnknownUser;
			default:
				return eServerStatus.NCAStatusUnknown;
			}
		}

		public static string getStringFromNCAStatus(eServerStatus f_status)
		{
			switch (f_status)
			{
			case eServerStatus.NCAStatusInvalid:
				return "Invalid";
			case eServerStatus.NCAStatusNotAuthorized:
				return "Not Authorized";
			case eServerStatus.NCAStatusRunning:
				return "NCA running";
			case eServerStatus.NCAStatusConnected:
				return "Connected to NCC";
			case eServerStatus.NCAStatusNotConnected:
				return "Not connected to NCC";
			case eServerStatus.NCAStatusNeedUpdate:
				return "Need update";
			case eServerStatus.NCAStatusUnknownUser:
				return "Unknown user";
			default:
				return "Unknown status";
			}
		}

		protected override void _readerAction(string f_content)
        {
            int index = f_content.IndexOf("Status: ");
            if (index >= 0)
            {
                try
                {
                    // Drops everything up to and including the eight characters of "Status: ", so
                    // "HTTP Status: 101" leaves "101" to convert.
                    f_content = f_content.Remove(0, index + 8);
                    _code = Convert.ToInt32(f_content);
                    _status = getStatusFromStatusCode(_code);
                }
                catch (System.Exception)
                {
                    // Text after the marker that is not a plain integer, such as "101 OK", throws
                    // and resets the code to 0 and the status to NCAStatusInvalid.
                    _code = 0;
                    _status = eServerStatus.NCAStatusInvalid;
                }
            }
            // Raised for every chunk, even one without the marker, which repeats the last status;
            // a handler must be attached, since Invoke on a null event throws.
            statusStateChanged.Invoke(this, new NCAStatusEventArgs(_status));
        }
    }
}
