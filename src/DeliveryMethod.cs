namespace EvroRa
{
    /// <summary>
    /// A way the forgot-password code can be sent; nothing in the app reads its members.
    /// </summary>
    public class DeliveryMethod
    {
    }
}
