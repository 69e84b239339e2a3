using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.GamerServices;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model;
using System.Windows;

namespace Nokia.CreativeStudio.Components.Controls
{
    /// <summary>
	///  Kinds of depth of field hints
	/// </summary>
	public enum DofHintType
	{
		/// <summary>
		/// Each value names one hint the control can show. The declaration order fixes the
		/// underlying integers, starting at 0.
		/// </summary>
		StartHint,
		BlurHint,
		EditHint
	}
}
