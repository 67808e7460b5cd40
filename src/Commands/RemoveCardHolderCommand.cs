using Newtonsoft.Json;

namespace EvroRa.Commands
{
    /// <summary>
    /// Removes a holder from the payment card.
    /// </summary>
    public class RemoveCardHolderCommand : BaseCommand
    {
        [JsonProperty("cardholderId")]
        public string CardholderId { get; set; }
    }
}
