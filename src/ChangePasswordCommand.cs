/*
 * Holds current and new passwords plus a security question id and answer, with inherited
 * identifiers.
 */
namespace EvroRa
{
    public class ChangePasswordCommand : BaseCommand
    {
        public string current_password { get; set; }
        public string new_password { get; set; }
        public string password_answer { get; set; }
        public string password_question_id { get; set; }
    }
}
