/*
 * Pairs a string key with a string value, set in the constructor and read-only to other classes.
 */
namespace FenreVo.Model.Library
{
    public class Parameter
    {
        public string Key { get; private set; }
        public string Value { get; private set; }

        public Parameter(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
