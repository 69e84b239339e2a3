using System.Collections.Generic;
using System.Collections;

namespace com.tortatra.service
{
    /**
     *<p><b><font face="Verdana" color="#7F9FCF">
     *<u> IDatabaseProviderComponent </u></font></b></p> 
     *
     * @see IDatabaseComponent
     */
    public interface IDatabaseProviderComponent
    {
        /**
		 * @return  the list of database components.
		 */
        IList DatabaseComponents { get; }
    }
}
