using System;

namespace EvroRa.Model.Navigatable
{
    /// <summary>
    /// Navigation argument: the value goes to the pushed view model's constructor parameter of
    /// type T.
    /// </summary>
    public class NavigatableParameter<T> : Tuple<T>
    {
        public NavigatableParameter(T value) : base(value)
        {
        }
    }

    /// <summary>
    /// Navigation argument: the two values go, in order, to the pushed view model's constructor
    /// parameters of their types.
    /// </summary>
    public class NavigatableParameter<T1, T2> : Tuple<T1, T2>
    {
        public NavigatableParameter(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
