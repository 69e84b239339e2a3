/*
 * Maps the service's recipient type codes to the RecipientType enum.
 */
namespace Ixnotia.Locker.Models.Sharing
{
    public static class RecipientTypeConverter
    {
        public static RecipientType FromApi(string recipientType)
        {
            // Null or empty input is handled here, before ToLower, which would otherwise be called
            // on null.
            if (string.IsNullOrEmpty(recipientType))
            {
                return RecipientType.None;
            }

            var result = RecipientType.None;

            // Input is lower-cased before matching, so "FB" maps to Facebook. Any code other than
            // email, fb or tw falls through to None.
            switch (recipientType.ToLower())
            {
                case "email":
                    result = RecipientType.Email;
                    break;
                case "fb":
                    result = RecipientType.Facebook;
                    break;
                case "tw":
                    result = RecipientType.Twitter;
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
