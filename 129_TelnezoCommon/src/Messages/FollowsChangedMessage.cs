/*
 * MvvmLight message carrying a flag that says whether follows changed.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Telnezo.Common.Messages
{
    public class FollowsChangedMessage : GenericMessage<bool>
    {
        public FollowsChangedMessage(bool changed)
            : base(changed){}
    }
}
