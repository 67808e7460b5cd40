using System;

namespace EvroRa.Common
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T, and its non-null properties are copied to the view model's public settable
    /// properties of the same name.
    /// </summary>
    public class SetPropertiesParam<T> : Tuple<T>
    {
        public SetPropertiesParam(T value) : base(value)
        {
        }
    }
}
