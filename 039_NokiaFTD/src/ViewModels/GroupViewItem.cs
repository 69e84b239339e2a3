/*
 * Wraps a non-null FtdGroup and exposes its name and id read-only; the group is set once in the
 * constructor and never replaced.
 */
using System;

namespace Nokia.FTD.ViewModels
{
	public class GroupViewItem : ModelBase
	{
		public string Name { get { return ftdGroup.Name; } }
		public int Id { get { return ftdGroup.Id; } }
		public FtdGroup Data { get { return ftdGroup; } }

		FtdGroup ftdGroup;

		public GroupViewItem(FtdGroup ftdGroup)
		{
			if(ftdGroup == null)
			{
				throw new ArgumentNullException("The ftdGroup cannot be null");
			}
			this.ftdGroup = ftdGroup;
		}
	}
}
