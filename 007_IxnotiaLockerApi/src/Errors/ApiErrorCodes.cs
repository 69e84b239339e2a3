/*
 * Maps numeric status-code strings to enum members and back, absorbing conversion failures so
 * callers get a default, an empty string or false instead of an exception.
 */
using System;

namespace Ixnotia.Locker.Api.Errors
{
    public static class ApiErrorCodes
    {
        public static TEnum TryParse<TEnum>(string statusCode, TEnum defaultValue = default(TEnum)) where TEnum : struct
        {
            try
            {
                // A null string converts to 0, while text such as "abc" or "99999999999" throws
                // FormatException or OverflowException, which the final catch absorbs.
                var integerStatus = Convert.ToInt32(statusCode);

                // IsDefined throws ArgumentException when the boxed Int32 does not match the
                // enum's underlying type; that is caught and the default returned.
                if (Enum.IsDefined(typeof(TEnum), integerStatus))
                {
                    foreach (var value in Enum.GetValues(typeof(TEnum)))
                    {
                        if (integerStatus == (int)value) 
                            return (TEnum)value;
                    }
                }
            }
            catch (ArgumentNullException)
            { }
            catch (InvalidOperationException)
            { }
            catch (ArgumentException)
            { }
            catch
            { }
            return defaultValue;
        }

        public static string ToStatusCode<TEnum>(TEnum apiErrorEnum) where TEnum : struct
        {
            try
            {
                // An enum converts to its numeric value, so a member equal to 401 gives "401".
                var integerStatus = Convert.ToInt32(apiErrorEnum);
                return integerStatus.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reports success as a bool and sets error to None on any failure, including a number such
        /// as 12345 that matches no member.
        /// </summary>
        public static bool TryParse(string statusCode, out AuthorizationAndVaildationFailures error)
        {
            try
            {
                var integerStatus = Convert.ToInt32(statusCode);

                if (Enum.IsDefined(typeof(AuthorizationAndVaildationFailures), integerStatus))
                {
                    error = (AuthorizationAndVaildationFailures)integerStatus;
                    return true;
                }
            }
            catch (ArgumentNullException)
            { }
            catch (InvalidOperationException)
            { }
            catch (ArgumentException)
            { }
            catch (FormatException)
            { }
            catch (OverflowException)
            { }
            error = AuthorizationAndVaildationFailures.None;
            return false;
        }
    }
}
