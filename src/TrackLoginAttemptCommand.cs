/*
 * Adds a device token and a device type to BaseCommand's identifiers.
 */
namespace EvroRa
{
    public class TrackLoginAttemptCommand : BaseCommand
    {
        public string DeviceToken { get; set; }

        public string DeviceType { get; set; }
    }
}
