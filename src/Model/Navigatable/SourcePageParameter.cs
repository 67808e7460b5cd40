using System;

namespace EvroRa.Model.Navigatable
{
    /// <summary>
    /// Navigation argument: the page navigated from, for the pushed view model's constructor
    /// parameter of type T.
    /// </summary>
    public class SourcePageParameter<T> : Tuple<T>
    {
        public SourcePageParameter(T sourcePage) : base(sourcePage)
        {
        }
    }
}
