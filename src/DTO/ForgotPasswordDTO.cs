using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// Holds the security question, employee id, session id and delivery methods used during
    /// password recovery.
    /// </summary>
    public class ForgotPasswordDTO: BaseDto
    {
        public string PasswordQuestion { get; set; }
        public string EmployeeId { get; set; }
        public string SessionId { get; set; }
        public List<DeliveryMethod> DeliveryMethods { get; set; }
    }
}
