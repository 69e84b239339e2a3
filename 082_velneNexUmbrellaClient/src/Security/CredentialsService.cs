/*
 * Holds a user name and password with change notification. Fill copies them into WCF client
 * credentials, but only when those credentials have no user name yet. Credentials that already
 * carry a user name are left untouched, and their password is not checked.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.ServiceModel.Description;
using velneNex.Umbrella.Binding;
using velneNex.Umbrella.Client.Security;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Client.Security
{
	public class CredentialsService : Bindable, ICredentialsService
	{
		public CredentialsService()
		{
			UserName = null;
			Password = null;
		}

		private string userName;
		public virtual string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				this.SetValue(() => UserName, ref userName, value);
			}
		}

		private string password;
		public virtual string Password
		{
			get { return password; }
			set { this.SetValue(() => Password, ref password, value); }
		}

		public virtual void Fill(ClientCredentials credentials)
		{
			if (credentials.UserName.UserName.IsNullOrEmpty())
			{
				// Either stored value being empty throws, so a half-set pair is never copied.
				if (UserName.IsNullOrEmpty() || Password.IsNullOrEmpty())
				{
					throw new Exception("Can't call a service if Username and/or Password are not set");
				}

				credentials.UserName.UserName = UserName;
				credentials.UserName.Password = Password;
			}
		}
	}
}
