namespace com.tortatra.sync.client.engine.pim.api
{
    /**
     *<p><b><font face="Verdana" color="#7F9FCF">
     *<u> Contact </u></font></b></p> <p>
     * 
     * Interface for abstract Contact class<br/></br>
     * An instance of the <code>Contact</code> class is a collection of fields.<br/>
     * Each field of a <code>Contact</code> instance can contain attributes.<br/></p>
     *
     * @see PIMItem
     */
    public interface Contact : PIMItem
    {
        // ****************** PUBLIC METHODS ******************
        /**
		 * Returns the preferred attribute index for a field.
		 *
		 * @param a_Field The field including a preferred attribute.
		 * @return Index of a preferred attribute.
		 */
        int getPreferredIndex(int a_Field);
    }
}
