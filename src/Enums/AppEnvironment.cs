namespace EvroRa.Enums
{
    /// <summary>
    /// The server environment the app talks to. AppConfig looks each name up lowercased, so every
    /// value needs an entry in its dictionaries.
    /// </summary>
    public enum AppEnvironment
    {
        Dev,
        QA,
        Qin,
        MO,
        Staging,
        Production
    }
}
