using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// The signed-in member: the session, the employers and the one chosen.
    /// </summary>
    public class SessionDTO : BaseDto
    {
        public string SessionID { get; set; }
        public List<EmployerDTO> Employers { get; set; }
        public EmployerDTO SelectedEmployer { get; set; }
        public bool LoggedIn { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string TouchIdToken { get; set; }
        public CardInfoDTO CardInfo { get; set; }
        public bool IsUsingHsidLogin { get; set; }
    }
}
