using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    /// <summary>
    /// Employer and employee profile mapped from camelCase JSON through JsonProperty. The "menus"
    /// key list sets each Show* flag by checking for one fixed key.
    /// </summary>
    public class EmployerDTO
    {
        [JsonProperty(PropertyName = "mfaAuthentication")]
        public string MfaAuthentication { get; set; }

        [JsonProperty(PropertyName = "profileUpdate")]
        public bool ProfileUpdate { get; set; }

        [JsonProperty(PropertyName = "customerServiceHours")]
        public string CustomerServiceHours { get; set; }

        [JsonProperty(PropertyName = "employerCustomerServiceNumber")]
        public string CustomerServiceNumber { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "employeeId")]
        public string EmployeeID { get; set; }

        [JsonProperty(PropertyName = "mobileNumber")]
        public string MobileNumber { get; set; }

        [JsonProperty(PropertyName = "employerName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "systemAlertMessages")]
        public string SystemAlertMessages { get; set; }

        [JsonProperty(PropertyName = "employerLogo")]
        public string EmployerLogo { get; set; }

        /// <summary>
        /// If Menu is null, every Show* getter throws, because Any is called on it.
        /// </summary>
        [JsonProperty(PropertyName = "menus")]
        public List<string> Menu { get; set; }

        [JsonProperty(PropertyName = "workEmail")]
        public string WorkEmail { get; set; }

        [JsonProperty(PropertyName = "requireCardValidation")]
        public string RequireCardValidation { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// These read-only flags have no JsonIgnore, so Json.NET evaluates them when it serializes
        /// this object. The key checks are ordinal and case-sensitive.
        /// </summary>
        public bool ShowContributionCenter => Menu.Any(p => p.Equals("cncenter"));

        public bool ShowCommunicationPreferences => Menu.Any(p => p.Equals("communicationPreferences"));

        public bool ShowInvestmentCenter => Menu.Any(p => p.Equals("invest"));

        public bool ShowHSABeneficiaries => Menu.Any(p => p.Equals("beneficiaries"));

        /// <summary>
        /// The only case-insensitive check: "receiptfolder" matches here, but "Invest" would not
        /// match "invest" above.
        /// </summary>
        public bool ShowReceiptFolder => Menu.Any(p => p.Equals("ReceiptFolder", System.StringComparison.CurrentCultureIgnoreCase));

        public bool ShowDocumentCenter => Menu.Any(p => p.Equals("dctaxes"));


        /// <summary>
        /// Null names join as empty text, so a missing first name gives " Lee".
        /// </summary>
        [JsonIgnore]
        public string FullName => FirstName + " " + LastName;

    }
}
