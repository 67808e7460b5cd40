/*
 * Holds a session id, card number and employee id as public fields on a BaseDto subclass.
 */
namespace EvroRa.Models
{
    using EvroRa.DTO;

    public class CardValidation : BaseDto
    {
        public string SessionId;
        public string CardNumber;
        public string EmployeeId;
    }
}
