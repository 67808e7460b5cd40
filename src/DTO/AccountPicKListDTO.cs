/*
 * Pairs an account's display name with its id for selection lists.
 */
namespace EvroRa.DTO
{
    public class AccountPickListDTO : BaseDto
    {
        public string AccountName { get; set; }

        public string AccountId { get; set; }
    }
}
