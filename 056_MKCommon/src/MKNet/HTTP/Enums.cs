/*
 * Small enums for the HTTP client: client mode, connection and request life-cycle stages, request
 * method, and a continue, stop or cancel action.
 */
using System;

namespace MKNet.HTTP
{

public enum ClientMode
{  
    Pipelined,
    Persistent,
    Basic
}


public enum ConnectionState
{  
    Idle,
    Connecting,
    Established
}


public enum RequestMethod 
{ 
    HEAD,
    GET,
    POST
}

public enum RequestState
{ 
    Idle,
    Pending,
    Sending,
    Waiting,
    Receiving,
    Finalizing,
    Completed
}

internal enum Action
{
	Continue,
	Stop,
	Cancel
}

}
