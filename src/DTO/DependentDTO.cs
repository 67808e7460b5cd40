using Newtonsoft.Json;
using EvroRa.Resources;

namespace EvroRa.DTO
{
    /// <summary>
    /// Describes a dependent or the member. Its computed properties are JsonIgnore and are
    /// therefore never written.
    /// </summary>
    public class DependentDTO : BaseDto
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        [JsonIgnore]
        public bool IsPrimary { get => string.Equals(Relationship, "self", System.StringComparison.OrdinalIgnoreCase); }

        [JsonIgnore]
        public string Name
        {
            get
            {
                // Trims both names and adds a space only when LastName is non-empty. " Ann " with
                // "Lee" gives "Ann Lee", and with null gives "Ann".
                var name = FirstName?.Trim() + (!string.IsNullOrEmpty(LastName) ? " " : "") + LastName?.Trim();

                // If it's the primary, add the default suffix
                return IsPrimary ? string.Format(Strings.DependentDefaultSufix, name) : name;
            }
        }

        [JsonIgnore]
        public string ServiceForName => LastName?.Trim() + ", " + FirstName?.Trim();

        public string SSN { get; set; }

        public string DateOfBirth { get; set; }

        public string Relationship { get; set; }

        public string Gender { get; set; }
    }
}
