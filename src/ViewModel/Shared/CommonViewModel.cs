/*
 * Gives every view model a logger fetched from LogFactory for that instance in the constructor,
 * and an Init that completes at once unless overridden.
 */
using EvroRa.Common;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Resources;
using System;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Shared
{
    public abstract class CommonViewModel : BindableBase
    {
        protected readonly ILogger _log;

        protected CommonViewModel()
        {
            this._log = LogFactory.Get(this);
        }

        public virtual async Task Init() => await Task.CompletedTask;
    }
}
