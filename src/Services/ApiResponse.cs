/*
 * Status fields of a server answer, read together by IsSuccessful.
 */
namespace EvroRa.Services
{
    public class ApiResponse
    {
        public string WebFailException { get; set; }
        public string WebSuccessFail { get; set; }

        public string ResultStatus { get; set; }
        public string ResultErrorMessage { get; set; }

        /// <summary>
        /// For example, A000 with a null or S ResultStatus is success; A000 with E, or any other
        /// code, is not.
        /// </summary>
        public bool IsSuccessful => WebSuccessFail == "A000" && (string.IsNullOrWhiteSpace(ResultStatus) || ResultStatus == "S");
    }
}
