namespace EvroRa.DTO
{
    /// <summary>
    /// Navigation argument for the tutorial, which takes no values.
    /// </summary>
    public class TutorialDto
    {
    }
}
