using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// Result of a password change: status, message, and the list of validation messages.
    /// </summary>
    public class PasswordChangeDTO : BaseDto
    {
        public string PasswordChangeStatus { get; set; }
        public string PasswordChangeMessage { get; set; }
        public List<string> PasswordValidations { get; set; }
    }
}
