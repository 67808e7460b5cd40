namespace EvroRa.DTO
{
    /// <summary>
    /// The status block of the web login JSON.
    /// </summary>
    public class StatusDTO
    {
        public string WebSuccessFail { get; set; }
        public string WebFailException { get; set; }
    }
}
