using System;

namespace EvroRa.DTO
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class ValueDto<T> : Tuple<T>
    {
        public ValueDto(T value) : base(value)
        {
        }
    }
}
