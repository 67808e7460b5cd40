/*
 * Plain settable properties hold the registration status and error text, the user's email and
 * employee id, the password policy (hints, rules, maximum length, policy id) and a session id.
 */
using System.Collections.Generic;
using EvroRa.Models;

namespace EvroRa.DTO
{
    /// <summary>
    /// The server's answer to a new user's registration.
    /// </summary>
    public class UserAuthenticationDto
    {
        public string NewUserRegStatus { get; set; }
        public string NewUserRegErrorMessage { get; set; }
        public string Email { get; set; }
        public string DrarorexEmployeeId { get; set; }
        public List<Hint> PasswordHints { get; set; }
        /// <summary>
        /// The maximum length is held as text, so code that compares password lengths must parse it
        /// first.
        /// </summary>
        public string MaxPasswordLength { get; set; }
        public string PasswordPolicyId { get; set; }
        public IEnumerable<string> PasswordRules { get; set; }
        public string SessionId { get; set; }
    }
}
