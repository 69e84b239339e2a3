/*
 * Holds an action string and a dictionary of named extra values. Callers store any object with
 * putExtra and read it back through typed getters, which return the supplied default only when the
 * key is missing. Each typed getter casts the stored object, so a value of another type throws
 * instead of falling back to the default. The static getObjectFromType turns a type name and a
 * string into a boxed value, and returns null for unknown types or values it cannot parse.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.Collections.Generic;

namespace com.tortatra.basis
{
    public class Intent
    {
        /// <summary>
        /// Prefix for the log messages written by getObjectFromType.
        /// </summary>
        private const string TAG = "Intent - ";

        public const string ACTION_VIEW = "";

        public const int FLAG_ACTIVITY_NEW_TASK = 0;


        private string _action;
        /// <summary>
        /// Created in the constructor, so it is never null; keys are unique because putExtra
        /// overwrites an existing entry.
        /// </summary>
        private Dictionary<string, object> _parameters;
        private int _flags;
        private Uri _data;

        public Intent(string a_Parameter)
        {
            _action = a_Parameter;
            _parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Returns the field itself, so edits made through it change what the getters see.
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
        }

        public void removeExtra(string a_Parameter)
        {
            _parameters.Remove(a_Parameter);
        }

        /// <summary>
        /// A stored null is returned as is, e.g. after putExtra("k", null), getExtra("k", 5) gives
        /// null, not 5.
        /// </summary>
        public object getExtra(string a_Parameter, object a_Default)
        {
            object tRetour = null;
            // Extract - Start
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return tRetour;
            }
            // Extract - End
            return a_Default;
        }

        /// <summary>
        /// The unboxing cast throws InvalidCastException if the key holds a non-bool, and
        /// NullReferenceException if it holds null.
        /// </summary>
        public bool getBooleanExtra(string a_Parameter, bool a_Default)
        {
            object tRetour = null;
            // Extract - Start
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (bool)tRetour;
            }
            // Extract - End
            return a_Default; 
        }

        /// <summary>
        /// Unboxing needs the exact type, e.g. after putExtra("n", 5L), getIntExtra("n", 0) throws
        /// InvalidCastException.
        /// </summary>
        public int getIntExtra(string a_Parameter, int a_Default)
        {
            object tRetour = null;
            // Extract - Start
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (int)tRetour;
            }
            // Extract - End
            return a_Default;
        }

        /// <summary>
        /// The reverse also fails: a boxed int 5 cannot be unboxed to long.
        /// </summary>
        public long getLongExtra(string a_Parameter, long a_Default)
        {
            object tRetour = null;
            // Extract - Start
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (long)tRetour;
            }
            // Extract - End
            return a_Default;
        }

        /// <summary>
        /// A reference cast, so a stored null gives null, and a non-string value throws.
        /// </summary>
        public string getStringExtra(string a_Parameter, string a_Default)
        {
            object tRetour = null;
            // Extract - Start
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (string)tRetour;
            }
            // Extract - End
            return a_Default;
        }

        public string getStringExtra(string a_Parameter)
        {
            return getStringExtra(a_Parameter, null);
        }

        /// <summary>
        /// A stored value of an unrelated type throws here rather than returning the default.
        /// </summary>
        public int[] getIntArrayExtra(string a_Parameter, int[] a_Default)
        {
            object tRetour = null;
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (int[])tRetour;
            }
            return a_Default;
        }

        public int[] getIntArrayExtra(string a_Parameter)
        {
            return getIntArrayExtra(a_Parameter, null);
        }

        public long[] getLongArrayExtra(string a_Parameter, long[] a_Default)
        {
            object tRetour = null;
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (long[])tRetour;
            }
            return a_Default;
        }

        public long[] getLongArrayExtra(string a_Parameter)
        {
            return getLongArrayExtra(a_Parameter, null);
        }

        public string[] getStringArrayExtra(string a_Parameter, string[] a_Default)
        {
            object tRetour = null;
            if (_parameters.TryGetValue(a_Parameter, out tRetour))
            {
                return (string[])tRetour;
            }
            return a_Default;
        }

        public string[] getStringArrayExtra(string a_Parameter)
        {
            return getStringArrayExtra(a_Parameter, null);
        }

        /// <summary>
        /// Replaces any existing value and returns this, so calls chain, e.g. new
        /// Intent(a).putExtra("x", 1).putExtra("y", 2).
        /// </summary>
        public Intent putExtra(string a_Parameter, object a_Value)
        {
            if (_parameters.ContainsKey(a_Parameter))
            {
                _parameters[a_Parameter] = a_Value;
            }
            else
            {
                _parameters.Add(a_Parameter, a_Value);
            }
            return this;
        }

        public void putExtras(object a_Value)
        {
        }

        public void setData(Uri a_Value)
        {
            _data = a_Value;
        }

        public void setFlags(int a_Value)
        {
            _flags = a_Value;
        }

        /// <summary>
        /// ORs into the current bits, unlike setFlags, e.g. setFlags(1) then addFlags(4) leaves 5.
        /// </summary>
        public void addFlags(int a_Value)
        {
            _flags |= a_Value;
        }

        public string getAction()
        {
            return _action;
        }

        public void setAction(string a_Action)
        {
            _action = a_Action;
        }

        // Android : resources --> .Net : string
        public static object getObjectFromType(string typeStr, string valueStr)
        {
            // Stays null for unknown types and failed conversions, so callers cannot tell these
            // cases apart.
            object returnObject = null;

            try
            {
                // Matching is exact and case-sensitive; "System.Int" is accepted as an alias of
                // Int32.
                switch (typeStr)
                {
                    case "System.Boolean":
                        {
                            // Accepts "True" or "false" in any case; "1" throws FormatException,
                            // which is caught below.
                            returnObject = System.Convert.ToBoolean(valueStr);
                            break;
                        }
                    case "System.Int":
                    case "System.Int32":
                        {
                            // "42" gives 42; "3000000000" throws OverflowException, so the result
                            // is null; a null string gives 0.
                            returnObject = System.Convert.ToInt32(valueStr);
                            break;
                        }
                    case "System.Int64":
                        {
                            // Covers values beyond Int32, such as "3000000000".
                            returnObject = System.Convert.ToInt64(valueStr);
                            break;
                        }
                    case "System.String":
                        {
                            returnObject = valueStr;
                            break;
                        }

                    default:
                        {
                            // An unknown type is logged at debug level and leaves the result null.
                            Log.d("PHONEBACKUP_SRV", TAG + " Unknown type : " + typeStr);
                            break;
                        }
                }
            }
            catch (Exception)
            {
                // Conversion errors are logged and not rethrown, so the caller gets null.
                Log.e("PHONEBACKUP_SRV", TAG + " getObjectFromType : CAN NOT DECODE OBJECT - type = " + typeStr + " - value = " + valueStr);
            }

            return returnObject;
        }
    }
}
