namespace EvroRa.Enums
{
    /// <summary>
    /// What a stored receipt file is.
    /// </summary>
    public enum FileType
    {
        Image,
        Document
    }
}
