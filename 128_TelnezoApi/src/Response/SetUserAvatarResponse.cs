using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class SetUserAvatarResponse : BaseResponse<SetUserAvatarStatusCodes>
    {
        public SetUserAvatarResponse(TelnezoQuery query, string avatarUrl, string largeAvatarUrl) : base(query)
        {
            AvatarUrl = avatarUrl;
            LargeAvatarUrl = largeAvatarUrl;
        }

        public string AvatarUrl { get; private set; }

        public string LargeAvatarUrl { get; private set; }
    }
}
