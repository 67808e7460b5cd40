/*
 * Carries registration data: employee and session ids, email, password policy values kept as
 * strings (including MaxPasswordLength), and a selected hint together with the list of hints.
 */
using EvroRa.Models;
using EvroRa.Services;
using System.Collections.Generic;

namespace EvroRa.DTO
{
    public class RegistrationDto : BaseDto
    {
        public string EmployeeId { get; set; }
        public string SessionId { get; set; }
        public string Email { get; set; }
        public string MaxPasswordLength { get; set; }
        public string PasswordPolicyId { get; set; }
        public string PasswordRules { get; set; }
        public Hint SelectHint { get; set; }
        public List<Hint> Hints { get; set; }
    }
}
