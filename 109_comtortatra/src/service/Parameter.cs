using System.Collections.Generic;
using System;

namespace com.tortatra.service
{

    using Log = com.tortatra.basis.Log;
    using PlatformLib = com.tortatra.util.PlatformLib;

    /// <summary>
    /// Javadoc for class :  < The 'parameters' markup.
    /// </summary>
    public class Parameter : IParameter
    {
        public virtual string[] ChildNames
        {
            get
            {
                string[] names = new string[parameters.Count];
                // Names are the lower-cased keys given to add, in dictionary order.
                parameters.Keys.CopyTo(names, 0);
                return names;
            }

        }
        /// <summary> The list of parameters.</summary>
        private System.Collections.Generic.Dictionary<string, IParameter> parameters = null;

        /// <summary> Build a Parameters instance.</summary>
        public Parameter()
        {
            parameters = new System.Collections.Generic.Dictionary<string, IParameter>();
        }

        /// <summary> Add a parameter to the list.</summary>
        public virtual void @add(string key, IParameter param)
        {
            // Keys are lower-cased, so "Value" and "value" address the same child and the later
            // add replaces the earlier.
            parameters[key.ToLower()] = param;
        }

        public virtual IParameter getP(string key)
        {
            string lowerKey = key.ToLower();
            IParameter param;
            parameters.TryGetValue(lowerKey, out param);
            // An unknown key is answered with an empty value and that value is stored, so later
            // calls return the same object and it appears in ChildNames and ToString.
            if (param == null)
            {
                param = TServiceParametersTool.getValueParameter(null);
                parameters[lowerKey] = param;
            }
            return param;
        }

        public virtual string getString(string defaultValue)
        {
            // A structured parameter reads its scalar from the child named "value"; without one
            // the default is returned.
            return getP("value").getString(defaultValue);
        }

        public virtual int getInt(int defaultValue)
        {
            return getP("value").getInt(defaultValue);
        }

        public virtual bool getBoolean(bool defaultValue)
        {
            return getP("value").getBoolean(defaultValue);
        }

        /// <summary>
        /// Get the string representation of the 'parameters' list.
        /// </summary>
        /// <returns> The string representation of the 'parameters' list.</returns>
        public override string ToString()
        {
            bool init = true;
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            buf.Append("{");
            foreach (KeyValuePair<string, IParameter> entry in parameters)
            {
                if (init)
                {
                    init = false;
                }
                else
                {
                    buf.Append(", ");
                }
                // A child holding no value prints as an empty entry since its ToString returns
                // null.
                buf.Append(entry.Key).Append(" = ").Append(entry.Value.ToString());
            }
            buf.Append("}");
            return buf.ToString();
        }
    }

    /// <summary>
    /// Javadoc for class :  < Single value parameter.
    /// </summary>
    public class ParameterValue : IParameter
    {
        public virtual string[] ChildNames
        {
            get
            {
                return new string[0];
            }

        }
        /// <summary>
        /// Build a Parameter instances which is a simple value.
        /// </summary>
        /// <param name="value"> String representation of the parameter. 
        /// </param>
        public ParameterValue(string value)
        {
            this.value = value;
        }

        /// <summary> Not implemented. </summary>
        public virtual void @add(string key, IParameter parameter)
        {
        }

        /// <summary> Get parameter.</summary>
        public virtual IParameter getP(string key)
        {
            // An empty value returns itself for any key, and a set value returns a new empty
            // value, so chained getP calls never return null.
            if (value == null)
            {
                return this;
            }
            return new ParameterValue(null);
        }

        /// <summary>
        /// Get a string representation of the parameter.
        /// </summary>
        /// <returns> String representation of the parameter.</returns>
        public override string ToString()
        {
            return value;
        }

        /// <summary>
        /// Get the string value of the parameter (with default value).
        /// </summary>
        /// <param name="defaultValue"> Value to return if the parameter has no value.
        /// </param>
        /// <returns> The String value of the parameter.</returns>
        public virtual string getString(string defaultValue)
        {
            if (value != null)
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>Get the int value of the parameter (with default value).</summary>
        /// <param name="defaultValue">Value to return if the parameter has no value or is not a number.
        /// </param>
        /// <returns>The <code>int</code> value of the parameter.</returns>
        public virtual int getInt(int defaultValue)
        {
            int result = defaultValue;
            try
            {
                // Int32.Parse throws on null or on non-numeric text; both are logged and the
                // default is kept, e.g. "12a" with default 5 gives 5.
                result = System.Int32.Parse(this.value);
            }
            catch (System.Exception e)
            {
                Log.e(Log.PHONEBACKUP_SRV, TAG, e);
            }
            return result;
        }

        /// <summary>Get the boolean value of the parameter (with default value).</summary>
        /// <param name="defaultValue">Value to return if the parameter has no value or is not a boolean.
        /// </param>
        /// <returns>The <code>boolean</code> value of the parameter</returns>
        public virtual bool getBoolean(bool defaultValue)
        {
            bool result = defaultValue;
            // Null is checked first so a missing value returns the default without logging an
            // error.
            if (this.value != null)
            {
                try
                {
                    result = PlatformLib.Boolean.parseBoolean(this.value);
                }
                catch (System.Exception e)
                {
                    Log.e(Log.PHONEBACKUP_SRV, TAG, e);
                }
            }
            return result;
        }
        /// <summary> String representation of the parameter.</summary>
        private string value = null;
        private const string TAG = "ParameterValue";
    }
}
