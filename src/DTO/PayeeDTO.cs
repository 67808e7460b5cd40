namespace EvroRa.DTO
{
    /// <summary>
    /// Payee identity and mailing address. Name and PayeeName are stored as separate values.
    /// </summary>
    public class PayeeDTO : BaseDto
    {
        public string PayeeId { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string Name { get; set; }

        public string PayeeName { get; set; }

        public string State { get; set; }

        public string Zipcode { get; set; }
    }
}
