/*
 * Holds a contact email and mobile number, with checks for which of them are present.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class PersonalInformationDTO : BaseDto
    {
        public string EmailAddress { get; set; }
        public string MobileNumber { get; set; }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(EmailAddress) && string.IsNullOrEmpty(MobileNumber);
        }

        /// <summary>
        /// Only the email counts here, so a record with just a mobile number returns true while
        /// IsEmpty returns false.
        /// </summary>
        public bool NeedsRequiredInformation()
        {
            return string.IsNullOrEmpty(EmailAddress);
        }
    }
}
