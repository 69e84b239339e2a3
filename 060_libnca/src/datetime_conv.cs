/*
 * Defines the data-contract types that DataContractJsonSerializer maps to and from JSON: a peer
 * device record, the arguments sent when connecting, and a notification whose meta field nests
 * device metadata and a further pairing-status object. Every member is a string or another of
 * these types. Each class keeps a parameterless constructor, which the generic reader in data
 * requires through its new() constraint. The other constructors fill fixed defaults for the fields
 * the caller does not pass.
 */
using System.Runtime.Serialization;

[DataContract]
public class peer_device
{
	[DataMember]
	public string uuid {get;set;}
	[DataMember]
	public string private_port{get;set;}
	[DataMember]
	public string hostname {get;set;}
	[DataMember]
	public string private_ip{get;set;}
	[DataMember]
	public string device_type {get;set;}
	[DataMember]
	public string device_color{get;set;}
	[DataMember]
	public string friendly_name{get;set;}
	[DataMember]
	public string hbserver{get;set;}

	public peer_device(){}

	public peer_device(
		string f_uuid,
		string f_private_ip,
		string f_friendly_name,
		string f_color)
	{
		uuid=f_uuid;
		// Defaults describe a phone on port "9000", with hostname and hbserver left empty.
		private_port="9000";
		hostname="";
		private_ip=f_private_ip;
		device_type="phone";
		device_color=f_color;
		friendly_name=f_friendly_name;
		hbserver="";
	}
}

[DataContract]
public class connect_args
{
	[DataMember]
	public string SSID { get; set; }
	[DataMember]
	public string user { get; set; }
	[DataMember]
	public string tabletName{get;set;}
	[DataMember]
	public string tabletColor{get;set;}
	[DataMember]
	public string secret {get;set;}
	/// <summary>
	/// Written and read under the JSON key "peer_device" instead of the property name peer.
	/// </summary>
	[DataMember(Name = "peer_device")]
	public peer_device peer {get;set;}

	public connect_args(){}

	public connect_args(string f_SSID,string f_user)
	{
		SSID=f_SSID;
		user=f_user;
		// With peer null, the serializer writes the peer_device key with a null value.
		peer=null;
	}

	public connect_args(
		string f_SSID,
		string f_user,
		string f_secret,
		peer_device f_peer)
	{
		SSID=f_SSID;
		user=f_user;
		secret=f_secret;
		peer=f_peer;
	}


	public connect_args(
		string f_SSID,
		string f_user,
		string f_tabletName,
		string f_tabletColor,
		string f_secret,
		peer_device f_peer)
	{
		SSID=f_SSID;
		user=f_user;
		tabletName=f_tabletName;
		tabletColor=f_tabletColor;	
		peer=f_peer;
		secret = f_secret;
		// Copies the tablet colour onto the peer record, so the caller's peer_device object is
		// changed too; f_peer must not be null or this line throws NullReferenceException.
		peer.device_color = tabletColor;
	}
}


[DataContract]
public class MetaData
{
	[DataMember]
	public string uuid {get;set;}
	[DataMember]
	public string status {get;set;}
	[DataMember]
	public string hostname {get;set;}
	[DataMember]
	public string device_type {get;set;}
	[DataMember]
	public string device_color {get;set;}
	[DataMember]
	public string friendly_name {get;set;}
	[DataMember]
	public string private_port {get;set;}
	[DataMember]
	public string private_ip {get;set;}
	[DataMember]
	public string hbserver {get;set;}
	[DataMember]
	public string user_name {get;set;}
	[DataMember]
	public string secret {get;set;}
	/// <summary>
	/// Serialized as a nested JSON object under the key "meta".
	/// </summary>
	[DataMember]
	public MetaMeta meta {get;set;}

	public MetaData(){}
}

[DataContract]
public class MetaMeta
{
	[DataMember]
	public string pairing_status {get;set;}
	[DataMember]
	public string is_known {get;set;}

	public MetaMeta(){}
}

[DataContract]
public class Notification
{
	[DataMember]
	public string id {get;set;}
	[DataMember]
	public string type {get;set;}
	[DataMember]
	public MetaData meta {get;set;}
	[DataMember]
	public string source {get;set;}
	[DataMember]
	public string status {get;set;}

	public Notification(){}
}
