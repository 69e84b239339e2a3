namespace com.tortatra.service.impl
{
    /// <summary>
    /// Reads cellular identities, which may change while the app runs: a SIM swap, for example,
    /// changes the IMSI. Subscribe to the events after Initialize and read the values again when an
    /// event is raised. Call Terminate to release what Initialize set up. The getters return
    /// strings, and the results may be null or empty when no SIM is present.
    /// </summary>
    public interface ICellularmanager
    {

        /**
		 * Initialize cellular manager
		 */
        void Initialize();


        /**
		 * Terminate cellular manager
		 */
        void Terminate();

        /**
		 * Register Events
		 */
        void RegisterEvent();

        /**
		 * Get the configuration
		 */
        string GetConfiguration();

        /**
		* Get the MCC (Mobile Country Code)
		*/
        string GetMCC();

        /**
		* Get the MNC (Mobile Network Code)
		*/
        string GetMNC();

        /**
		* Get the IMSI (International Mobile Subscriber Identity)
		*/
        string GetIMSI();

        /**
		* Get the Subscriber Number
		*/
        string GetSubscriberNumber();

        /**
		* Get the IMEI (International Mobile Equipment Identity)
		*/
        string GetIMEI();

        /**
		* Get the MEID (Mobile Equipment Identity)
		*/
        string GetMEID();

        /**
		* Raised when the configuration changes
		*/
        event ConfigurationChangedEventHandler ConfigurationChanged;

        /**
		* Raised when the IMSI changes
		*/
        event ImsiChangedEventHandler ImsiChanged;

        /**
		* Raised when the Subscriber Number changes
		*/
        event SubscriberNumbersChangedEventHandler SubscriberNumberChanged;

        /**
		* Raised when the IMEI changes
		*/
        event ImeiChangedEventHandler ImeiChanged;

    }
    /// <summary>
    /// The change events carry no data, so a handler has to call the matching getter to read the
    /// new value.
    /// </summary>
    public delegate void ConfigurationChangedEventHandler();

    public delegate void ImsiChangedEventHandler();

    public delegate void SubscriberNumbersChangedEventHandler();

    public delegate void ImeiChangedEventHandler();
}
