/*
 * Keeps objects under string tokens in PhoneApplicationService.Current.State so other code can
 * back them up and read them back.
 */
using Microsoft.Phone.Shell;

namespace lanmeVo.Serialization
{
    public class TransientDataStorage : IDataStorage
    {

        public bool Backup(string token, object value)
        {
            // Null values are rejected, so any earlier entry under the token stays in place.
            if (value == null)
            {
                return false;
            }
            else
            {
                var state = PhoneApplicationService.Current.State;
                // Overwriting an existing key avoids the exception Add would throw on a duplicate
                // token.
                if (state.ContainsKey(token))
                {
                    state[token] = value;
                }
                else
                {
                    state.Add(token, value);
                }
                return true;
            }
        }

        public T Restore<T>(string token)
        {
            var state = PhoneApplicationService.Current.State;
            if (!state.ContainsKey(token))
            {
                // For value types, a missing token and a stored default such as 0 look the same.
                return default(T);
            }
            else
            {
                // Throws InvalidCastException when the stored object is not a T.
                return (T)state[token];
            }
        }

    }
}
