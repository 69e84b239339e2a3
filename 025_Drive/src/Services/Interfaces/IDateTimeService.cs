using System;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// Provides a contract for a service that
    /// wraps the DateTime class, so that client code can mock
    /// access to it in tests. 
    /// </summary>
    public interface IDateTimeService
    {
        /// <summary>
        /// Gets the Now property on the DateTime class. 
        /// </summary>
        DateTime Now { get; }
    }
}
