/*
 * Message payload sent through the MVVM Light messenger to select a channel. It carries the target
 * view, the channel id and name, and flags for own channel and forced refresh, both defaulting to
 * false.
 */
namespace Valraria.ViewModel
{
	public class ChannelSelectedArgs
	{
        public ChannelSelectedArgs(InfraStructure.Utilities.ViewHandler.Views view, string id, string name, bool ownChannel = false, bool refresh = false)
		{
            ChannelId = id;
            TargetView = view;
            ChannelName = name;
		    OwnChannel = ownChannel;
		    RefreshNeeded = refresh;
		}

        public InfraStructure.Utilities.ViewHandler.Views TargetView { get; set; }
		public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public bool OwnChannel { get; set; }
        public bool RefreshNeeded { get; set; }
	}
}
