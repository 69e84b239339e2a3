/*
 * Declares the contract a service agent handler implements (handling event data, showing toasts,
 * cleaning up, counting unread messages) and numbers the event kinds it receives.
 */
using RcseObaEngineWrapper;
using RcseObaEngineWrapper.Utils;
using RcseHub.Localization;

namespace RcseHub
{
    public interface IServiceAgentHandler
    {
        void HandleEvents(RcseOBAData obaData);
        void ShowToast(string title, string content, string navigationUri = null);
        void CleanUp();
        int NumberOfUnreadMessages(bool subTileData = false, string fileID = "");
    }

    ///<summary>
    /// Different types of event we've been notified on
    ///</summary>
    public enum RcseOBAEventType
    {
        Unknown = 0,
        Call = 1,
        IncomingChatMessage = 2,
        IncomingGroupChatMessage = 3,
        FTSession = 4,
        VSSession = 5,
        GroupChatSession = 6,
        ActivationEvent = 7,
        GroupChatFTSession = 8,
        /// <summary>
        /// Shares value 8 with GroupChatFTSession, so the two names cannot be separate switch
        /// cases.
        /// </summary>
        GroupChatFile = GroupChatFTSession
    }
}
