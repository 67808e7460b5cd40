using System;

namespace EvroRa.Common
{
    /// <summary>
    /// Navigation argument: the three values go, in order, to the pushed view model's
    /// constructor parameters of their types.
    /// </summary>
    public class ComponentsWrapper<T1, T2, T3> : Tuple<T1, T2, T3>
    {
        public ComponentsWrapper(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3)
        {
        }
    }
}
