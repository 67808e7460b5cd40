using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EvroRa.Common
{
    /// <summary>
    /// A command whose availability is the CanRun flag that its view model sets; changing the
    /// flag raises CanExecuteChanged and ExecuteStateChanged.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private bool _canRun;

        public event EventHandler CanExecuteChanged;
        public event EventHandler<bool> ExecuteStateChanged;

        /// <summary>
        /// Synchronous actions are wrapped into the Task form so every constructor feeds the one
        /// execute path.
        /// </summary>
        public RelayCommand(Action execute, bool canRun = true)
            : this(_ => { execute(); return Task.CompletedTask; }, canRun)
        {
        }

        public RelayCommand(Func<Task> execute, bool canRun = true)
            : this(_ => execute(), canRun)
        {
        }

        protected RelayCommand(Func<object, Task> execute, bool canRun)
        {
            _execute = execute;
            _canRun = canRun;
        }

        public bool CanRun
        {
            get => _canRun;
            set
            {
                // The same value raises nothing, so bound controls are not refreshed needlessly.
                if (_canRun == value)
                    return;

                _canRun = value;
                // CanExecuteChanged goes out first, then ExecuteStateChanged with the new flag.
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                ExecuteStateChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The parameter is ignored; only CanRun decides.
        /// </summary>
        public bool CanExecute(object parameter) => CanRun;

        public async void Execute(object parameter) => await _execute(parameter);
    }

    /// <summary>
    /// A RelayCommand that hands its parameter to the action.
    /// </summary>
    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, bool canRun = true)
            : base(p => { execute(Convert(p)); return Task.CompletedTask; }, canRun)
        {
        }

        public RelayCommand(Func<T, Task> execute, bool canRun = true)
            : base(p => execute(Convert(p)), canRun)
        {
        }

        /// <summary>
        /// Null becomes default(T), e.g. 0 for int; a parameter of another type throws
        /// InvalidCastException.
        /// </summary>
        private static T Convert(object parameter) => parameter == null ? default : (T)parameter;
    }
}
