using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Resources
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class TaskResources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal TaskResources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					var manager = new ResourceManager("velneNex.Umbrella.Phone.Utilities.Tasks.Resources.TaskResources", typeof(TaskResources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string NoPhotoWhenPhoneConnected
		{
			get { return ResourceManager.GetString("NoPhotoWhenPhoneConnected", resourceCulture); }
		}

		internal static string NoPhotoWhenPhoneConnectedTitle
		{
			get { return ResourceManager.GetString("NoPhotoWhenPhoneConnectedTitle", resourceCulture); }
		}
	}
}
