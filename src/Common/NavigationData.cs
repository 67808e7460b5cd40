using System;

namespace EvroRa.Common
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class NavigationData<T> : Tuple<T>
    {
        public NavigationData(T value) : base(value)
        {
        }
    }
}
