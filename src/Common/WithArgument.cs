using System;

namespace EvroRa.Common
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class WithArgument<T> : Tuple<T>
    {
        public WithArgument(T value) : base(value)
        {
        }
    }

    /// <summary>
    /// Navigation argument: the five values go, in order, to the pushed view model's constructor
    /// parameters of their types.
    /// </summary>
    public class WithArgument<T1, T2, T3, T4, T5> : Tuple<T1, T2, T3, T4, T5>
    {
        public WithArgument(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5)
            : base(item1, item2, item3, item4, item5)
        {
        }
    }
}
