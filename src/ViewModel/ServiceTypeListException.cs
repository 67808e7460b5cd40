using System;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Logged when the server gives no service types (or no answer) for the claim's date and
    /// category, so the service type or category list opens empty.
    /// </summary>
    public class ServiceTypeListException : Exception
    {
        public ServiceTypeListException()
            : base("The server returned no service types for the claim.")
        {
        }
    }
}
