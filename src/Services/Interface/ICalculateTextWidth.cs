namespace EvroRa.Services.Interface
{
    /// <summary>
    /// Measures text as the platform draws it (a platform provides it).
    /// </summary>
    public interface ICalculateTextWidth
    {
        double CalculateWidth(string text);
    }
}
