using EvroRa.DTO;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// One row of the multi-user employer list: an employer together with the signed-in user it
    /// belongs to, so choosing the row picks both.
    /// </summary>
    public class MultiUserModel
    {
        public EmployerDTO Employer { get; set; }

        public HSIDLoginDTO User { get; set; }
    }
}
