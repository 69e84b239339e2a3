using System;
using System.Collections.Generic;
using System.Linq;
using com.tortatra.basis;
using System.Data.Linq;
using System.Collections;

namespace com.tortatra.service
{
    /// <summary>
    /// A plug-in database that works on a LINQ to SQL DataContext. Version rule in open: onCreate
    /// runs when the database does not exist yet, and onUpgrade runs when the stored version is
    /// lower than ProviderVersion. For example, a stored version of 2 with a ProviderVersion of 3
    /// calls onUpgrade(ctx, 2, 3). ProviderVersion therefore must only go up. delete, update and
    /// query take an SQL filter without the WHERE keyword, and its arguments are passed separately.
    /// ProviderId must be unique among the components.
    /// </summary>
    public interface IDatabaseComponent
    {
        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Return the unique provider identifier associated with this component.
		 * @alias getProviderId
		 * </font></b></p> 
		 * @return	the unique provider identifier
		 */
        string ProviderId { get; }

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Return the version of the database provider associated with this component.
		 * @alias getProviderVersion
		 * </font></b></p> 
		 * @return	the version of the database provider
		 */
        int ProviderVersion { get; }

        /**
         * <p><b><font face="Verdana" color="#7F9FCF">
         * Opens and/or creates the database for this database component.
         * If the database does not exist, the method onCreate() is called.
         * If the database exists but has an version number less than the one
         * defined as parameter, the method onUpgrade() is called.
         * </font></b></p> 
         * @param a_Context		Context
         * @param a_DataContext		a DataContext object to manage data sources
         */
        void open(Context a_Context, DataContext a_DataContext);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * This method is called when database is opened.
		 * If the database provider needs to reset their context
		 * (call the onCreate() method), personallized that method
		 * to honor this goal.
		 * </font></b></p> 
		 * @param a_DataContext		a DataContext object to manage data sources
		 * @param dbversion		the database component description
		 * @param a_resetVersion	true if the provider has to reset its context
		 * 				false otherwise
		 */
        void onOpen(DataContext a_DataContext, ServiceParserConfig.TDatabaseComponentClass dbversion, bool a_resetVersion);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * This method is called when database is created.
		 * </font></b></p> 
		 * @param a_DataContext		A DataContext object to manage data sources
		 */
        void onCreate(DataContext a_DataContext);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * This method is called when database is updated.
		 * </font></b></p> 
		 * @param a_DataContext		a DataContext object to manage data sources
		 * @param a_OldVersion		old version
		 * @param a_NewVersion		the new version
		 */
        void onUpgrade(DataContext a_DataContext, int a_OldVersion, int a_NewVersion);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Deletes row(s) in the repository.
		 * </font></b></p>
		 *
		 * @param a_Uri		The table to delete from
		 * @param a_Where	a filter declaring which rows to delete,
		 * 			formatted as an SQL WHERE clause (excluding the WHERE itself)
		 * @param a_WhereArgs	the arguments of the filter
		 */
        int delete(Uri a_Uri, string a_Where, string[] a_WhereArgs);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Implement this to handle requests to insert a new row.
		 * </font></b></p>
		 * 
		 * @param a_Uri 		The content:// URI of the insertion request
		 * @param a_Object 		A set of column_name/value serialized object containing the values to insert. 
		 * 				If the a_Object is null, the provider must create a new row with default values
		 * 
		 * @return An Uri pointing to the newly created row
		 */
        Uri insert(Uri a_Uri, object a_Object);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Return the MIME type of the data at the given URI. 
		 * </font></b></p>
		 * 
		 * @param a_Uri 	the URI to query
		 * @return	a MIME type string, or null if there is no type
		 */
        string getType(Uri a_Uri);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Queries the table uri.
		 * </font></b></p>
		 * @param a_Uri		the table name uri
		 * @param a_Projection	A list of which columns to return. 
		 * 			Passing null will return all columns, which is inefficient.
		 * @param a_Selection	A filter declaring which rows to return, 
		 * 			formatted as an SQL WHERE clause (excluding the WHERE itself). 
		 * 			Passing null will return all rows for the given URI.
		 * @param a_SelectionArgs	the arguments of the selection
		 * @param a_Sort	How to order the rows, formatted as an SQL ORDER BY clause (excluding the ORDER BY itself). Passing null will use the default sort order.
		 * 
		 * @return	An enumerator over the data obtained from the query.
		 */
        IEnumerator query(Uri a_Uri,
                string[] a_Projection,
                string a_Selection,
                string[] a_SelectionArgs,
                string a_Sort);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Implement this to handle requests to update one or more rows.
		 * </font></b></p>
		 * 
		 * @param a_Uri 		The URI to query.
		 * @param a_Object 	A set of column_name/value object. Passing an empty object will update all columns to the default values for the rows that meet the selection criteria.
		 * @param a_Where 	A filter declaring which rows to update.
		 * @param a_WhereArgs 	the arguments of the filter
		 * 
		 * @return The number of rows updated.
		 */
        int update(Uri a_Uri, object a_Object, string a_Where, string[] a_WhereArgs);
    }
}
