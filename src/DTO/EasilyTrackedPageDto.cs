using System;

namespace EvroRa.DTO
{
    /// <summary>
    /// Navigation argument: the page navigated from, for the pushed view model's constructor
    /// parameter of type T.
    /// </summary>
    public class EasilyTrackedPageDto<T> : Tuple<T>
    {
        public EasilyTrackedPageDto(T page) : base(page)
        {
        }
    }
}
