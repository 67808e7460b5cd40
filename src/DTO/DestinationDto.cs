using System;

namespace EvroRa.DTO
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class DestinationDto<T> : Tuple<T>
    {
        public DestinationDto(T value) : base(value)
        {
        }
    }
}
