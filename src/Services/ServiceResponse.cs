namespace EvroRa.Services
{
    /// <summary>
    /// A server answer: its payload, its status code and its error text.
    /// </summary>
    public class ServiceResponse<T>
    {
        public T Response { get; set; }
        public string Error { get; set; }
        public string Status { get; set; }
    }
}
