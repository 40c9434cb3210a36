// Stand-in for the maker's toolkit (FENROREX.Toolkit): commands the program creates.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FENROREX.Toolkit.Rx
{
    /// <summary>
    /// Creates commands that run an action; the command parameter is converted to the declared type.
    /// </summary>
    public static class ReactiveCommand
    {
        public static ICommand Create(Action execute) => new ActionCommand(_ => execute());

        public static ICommand Create<T>(Action<T> execute) => new ActionCommand(p => execute(Convert<T>(p)));

        public static ICommand CreateFromTask(Func<Task> execute) => new ActionCommand(async _ => await execute());

        /// <summary>
        /// XAML hands strings and boxed values: a T is used as it is, null gives default(T),
        /// anything else goes through T's type converter (e.g. "Single" to an enum).
        /// </summary>
        private static T Convert<T>(object parameter)
        {
            if (parameter is T value)
            {
                return value;
            }

            if (parameter == null)
            {
                return default(T);
            }

            var text = System.Convert.ToString(parameter, CultureInfo.InvariantCulture);
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }

        private sealed class ActionCommand : ICommand
        {
            private readonly Action<object> _execute;

            public ActionCommand(Action<object> execute)
            {
                _execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _execute(parameter);
        }
    }
}
