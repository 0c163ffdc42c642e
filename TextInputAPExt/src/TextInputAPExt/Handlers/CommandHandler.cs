using System;
using System.Windows.Input;

namespace TextInputAPExt.Handlers
{
    /// <summary>
    /// Command that runs either a parameterless action or an object-taking action, whichever it
    /// was built with.
    /// </summary>
    public class CommandHandler : ICommand
    {
        #region Private Fields
        private Action _action;
        private Action<object> _actionObject;
        private bool _canExecute;
        #endregion

        #region Public Events
        /// <summary>
        /// CanExecute never changes after construction, so no handlers are kept.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
        #endregion

        #region Constructor
        public CommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public CommandHandler(Action<object> action, bool canExecute)
        {
            _actionObject = action;
            _canExecute = canExecute;
        }
        #endregion

        #region Public Methods
        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        /// <summary>
        /// The object-taking action gets the parameter, null included; the parameterless action
        /// ignores it.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_actionObject == null)
            {
                _action();
            }

            else
            {
                _actionObject(parameter);
            }
        }
        #endregion
    }
}
