// Left out of the build: SetUserAvatar over ProcessAvatarUpload, which the repository does not hold; TelnezoClient.AvatarPasswordAndComments.cs's SetUserAvatarAsync is built.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Resources;
using Windows.Storage;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using StartSource = Telnezo.Api.Model.StartSource;

namespace Telnezo.Api
{
    public partial class TelnezoClient
    {
        public async Task<SetUserAvatarResponse> SetUserAvatar(UserCard user, StorageFile value)
        {
            // Both trailing arguments are passed as null.
            var apiResponse = await ProcessAvatarUpload(GetOperation("avatarUploadParameter", user.Operations), value, null, null);

            return new SetUserAvatarResponse(apiResponse.Query, apiResponse.Value);
        }

    }
}
