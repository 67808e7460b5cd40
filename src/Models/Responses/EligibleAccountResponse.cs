/*
 * One account entry with its name, id and balance as strings, declared as an ApiResponse subclass.
 */
namespace EvroRa.Models.Responses {
    using EvroRa.DTO;
    using EvroRa.Services;

    public class EligibleAccountResponse : ApiResponse
    {
        public string SavingsAccountName { get; set; }
        public string SavingsAccountId { get; set; }
        public string Balance { get; set; }
    }
}
