namespace EvroRa.DTO
{
    /// <summary>
    /// Provider mailing address and email. Does not derive from BaseDto, so it has no error fields.
    /// </summary>
    public class ProviderDetailsDTO
    {
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zipcode { get; set; }

        public string Email { get; set; }
    }
}
