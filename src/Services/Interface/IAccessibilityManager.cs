namespace EvroRa.Services.Interface
{
    /// <summary>
    /// The platform's accessibility features (a platform provides it).
    /// </summary>
    public interface IAccessibilityManager
    {
        bool IsAccessabilityFeatureEnabled { get; }
        void SpeakText(string text);
    }
}
