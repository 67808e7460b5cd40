namespace EvroRa.Enums
{
    /// <summary>
    /// The employer's variant of the app, from the employer settings.
    /// </summary>
    public enum EmployerExperience
    {
        FIRSTBENEFIT_HSA,
        META_PLATFORMS,
        PayAnyone
    }
}
