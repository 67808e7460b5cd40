namespace EvroRa.DTO
{
    /// <summary>
    /// The entries of one account; nothing in the app reads them yet.
    /// </summary>
    public class AccountDetailListDTO : BaseDto
    {
    }
}
