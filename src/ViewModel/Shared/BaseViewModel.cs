/*
 * Adds navigation lifecycle hooks for push, pop, removal and revisit, each with an empty default,
 * so subclasses override only the ones they need.
 */
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Services;

namespace EvroRa.ViewModel.Shared
{
    public abstract class BaseViewModel : CommonViewModel
    {
        public virtual void OnPush(bool modal)
        {

        }

        public virtual void OnPop(bool modal)
        {

        }

        public virtual void OnRemove(bool modal)
        {

        }

        public virtual void OnRevisit(bool modal, bool fromModal)
        {

        }
    }
}
