using System.Collections.Generic;
using EvroRa.Models;

namespace EvroRa.DTO
{
    /// <summary>
    /// Password setup data: the available hints and rules, plus the chosen answer, question id and
    /// hint, all held as public fields.
    /// </summary>
    public class PasswordPrefilDTO : BaseDto
    {
        public List<Hint> PasswordQuestions;
        public List<string> PasswordRules;
        public string PasswordAnswer;
        public string PasswordQuestionId;
        public Hint SelectedHint;
    }
}
