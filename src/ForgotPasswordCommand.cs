/*
 * Username, SSN and date; standalone, with no BaseCommand employee or session identifiers.
 */
using System;

namespace EvroRa
{
    public class ForgotPasswordCommand
    {
        public DateTime date { get; set; }

        public string username { get; set; }

        public string ssn { get; set; }
    }
}
