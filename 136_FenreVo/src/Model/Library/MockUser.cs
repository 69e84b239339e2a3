/*
 * Holds one lazily built user record shared across the process, whose email, profile, device and
 * installation identifiers come from fixed literals in the Instance getter; private setters stop
 * other code from changing them after creation.
 */
using System.Linq;
using FenreVo;

namespace FenreVo.Model.Library
{
    class MockUser
    {

        private static MockUser _mockUser;

		public string Email
		{
			get;
			private set;
		}

		public string ProfileId
		{
			get;
			private set;
		}

		public string DeviceId
		{
			get;
			private set;
		}

		public string InstallationUUID
		{
			get;
			private set;
		}

        public static MockUser Instance
        {
            get
            {
                // The first read builds the object and later reads return that same instance.
                if (_mockUser == null)
                {
					_mockUser = new MockUser
					{					
						Email = "test.user@mail.example",
						ProfileId = "0000000000", //same as sid but from profile
						DeviceId = "00000000-0000-0000-0000-000000000000", //installationUUID in slc_device_profile
						InstallationUUID = "00000000-0000-0000-0000-000000000000"
					}; 
                }
                return _mockUser;
            }
        }

    }
}
