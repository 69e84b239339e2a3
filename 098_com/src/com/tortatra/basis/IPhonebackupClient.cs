namespace com.tortatra.basis
{
    public interface IPhonebackupClient
    {
        // Send a broadcast intend to my agent
        // returns: true if my agent received the broadcast.
        bool sendBroadcastToService(Intent a_Intent);

        // get the message from broadcast
        
        int getBroadcastFromService(Intent a_InIntent, Intent a_OutIntent);
        
        /// <summary>
        /// Tells whether this instance runs as the background service agent rather than the client.
        /// </summary>
        bool isServiceAgent();
    }
}
