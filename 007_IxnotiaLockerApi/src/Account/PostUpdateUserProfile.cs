/*
 * Posts a profile update to the Fulcrum path idm/account/updateuserprofile, typed on
 * UpdateUserProfileResponse. The constructor keeps the given UserProfile, and its
 * GetSerializedStream output becomes the request body. The success hook returns ItemType.None, so
 * a successful update names no library item types to invalidate.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Account;
using System.IO;

namespace Ixnotia.Locker.Api.Account
{
    public class PostUpdateUserProfile : PostOperation<UpdateUserProfileResponse>
    {
        private UserProfile _userProfile;
        private string _guid = string.Empty;

        public PostUpdateUserProfile(UserProfile userProfile)
            : base(Endpoints.Fulcrum)
        {
            _userProfile = userProfile;
        }

        protected override string OperationPath
        {
            get
            {
                return "idm/account/updateuserprofile";
            }
        }

        protected override Stream GetDataStreamToSend()
        {
            return _userProfile.GetSerializedStream();
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
    }
}
