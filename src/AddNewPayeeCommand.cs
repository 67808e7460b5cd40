/*
 * Extends PayeeDTO rather than BaseCommand and declares its own employee and session identifier
 * properties.
 */
namespace EvroRa
{
    public class AddNewPayeeCommand : DTO.PayeeDTO
    {
        public string employeeId { get; set; }

        public string sessionId { get; set; }
    }
}
