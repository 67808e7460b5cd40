namespace EvroRa.Enums
{
    /// <summary>
    /// Marketing campaigns the app knows; matched by name against MarketingCampaign.Type from the
    /// employer settings.
    /// </summary>
    public enum KnownCampaigns
    {
        HSA_SPENDING
    }
}
