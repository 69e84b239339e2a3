using System;
using com.tortatra.basis;

namespace com.tortatra.service
{
    /// <summary>
    /// A tree of named configuration values. A missing key gives null from getP, so results must be
    /// checked before they are chained. Each typed getter returns the default it is given when no
    /// value is stored.
    /// </summary>
    public interface IParameter
    {
        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Get the child names list
		 * </font></b></p>
		 * 
		 * @return the child names list (as a String array)
		 */
        string[] ChildNames { get; }

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Add a new parameter
		 * </font></b></p>
		 * 
		 * @param key	the parameter key
		 * @param parameter	the IParameter object to associate to the key
		 */
        void add(string key, IParameter parameter);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Get a parameter
		 * </font></b></p>
		 * 
		 * @param key	the parameter key
		 * @return the parameter, null, if it is not found
		 */
        IParameter getP(string key);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Get the value stored in this IParameter as a String
		 * </font></b></p>
		 * ( the IParameter object containing the value )
		 * @param defaultValue	a value returned if no value is stored into this IParameter
		 * @return	the String value stored in this IParameter
		 */
        string getString(string defaultValue);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Get the value stored in this IParameter as an int
		 * </font></b></p>
		 * ( the IParameter object containing the value )
		 * @param defaultValue	a value returned if no value is stored into this IParameter
		 * @return	the int value stored in this IParameter
		 */
        int getInt(int defaultValue);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Get the value stored in this IParameter as a boolean
		 * </font></b></p>
		 * ( the IParameter object containing the value )
		 * @param defaultValue	a value returned if no value is stored into this IParameter
		 * @return	the boolean value stored in this IParameter
		 */
        bool getBoolean(bool defaultValue);
    }
}
