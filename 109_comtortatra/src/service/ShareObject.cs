/*
 * Pairs a name with an arbitrary object so that one service component can hand that object to
 * others under the name.
 */
namespace com.tortatra.service
{
	public class ShareObject
	{
		private string mName;
		private object mShareObject;

		public virtual string Name
		{
			get
			{
				return mName;
			}
		}

		public ShareObject(string a_Name, object a_Object)
		{
			mName = a_Name;
			mShareObject = a_Object;
		}

		public virtual object getShareObject()
		{
			return mShareObject;
		}
	}
}
