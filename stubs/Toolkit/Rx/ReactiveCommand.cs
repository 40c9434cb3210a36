// Stand-in for the maker's toolkit (FENROREX.Toolkit): commands the program creates.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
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
        /// a string "1,2" gives an array, anything else goes through T's type converter.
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

            return (T)ConvertTo(typeof(T), parameter);
        }

        private static object ConvertTo(Type type, object parameter)
        {
            var text = System.Convert.ToString(parameter, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (var i = 0; i < parts.Length; i++)
                {
                    array.SetValue(ConvertTo(type.GetElementType(), parts[i].Trim()), i);
                }

                return array;
            }

            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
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
