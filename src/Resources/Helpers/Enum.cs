namespace EvroRa.Resources.Helpers
{
    /// <summary>
    /// Imported with "using static" by HomeView; it has no members the app uses.
    /// </summary>
    public static class Enum
    {
    }
}
