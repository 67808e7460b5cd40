namespace EvroRa.Commands
{
    /// <summary>
    /// Asks for the selected employer's settings.
    /// </summary>
    public class FetchEmployerSettingsCommand : BaseCommand
    {
    }
}
