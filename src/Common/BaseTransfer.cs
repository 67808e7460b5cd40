using System;

namespace EvroRa.Common
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class BaseTransfer<T> : Tuple<T>
    {
        public BaseTransfer(T value) : base(value)
        {
        }
    }
}
