// Stand-in for Prism's DelegateCommand and DelegateCommand<T> (Prism.Core).
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    /// <summary>
    /// A command that runs an action; it can execute while the can-execute function (or the observed boolean
    /// property) says so.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            executeMethod();
        }

        /// <summary>Runs the command; the parameter is ignored (the app calls <c>Execute(null)</c>).</summary>
        public void Execute(object parameter)
        {
            Execute();
        }

        public bool CanExecute()
        {
            return canExecuteMethod();
        }

        protected override void ExecuteCommand(object parameter)
        {
            Execute();
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            return CanExecute();
        }

        /// <summary>Re-queries <see cref="CanExecute()"/> whenever the named property changes.</summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>The command can execute while the named boolean property is true.</summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }

    /// <summary>
    /// A command that runs an action with the command parameter, converted to <typeparamref name="T"/>.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, parameter => true)
        {
        }

        /// <summary>
        /// Prism's constructor throws InvalidCastException when T is a value type that is not
        /// Nullable; this stub accepts any T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter)
        {
            executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return canExecuteMethod(parameter);
        }

        protected override void ExecuteCommand(object parameter)
        {
            Execute(ConvertParameter(parameter));
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            return CanExecute(ConvertParameter(parameter));
        }

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            canExecuteMethod = parameter => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        /// <summary>
        /// Prism casts the command parameter straight to T, so a parameter of another type throws
        /// there. This stub instead turns null into default, parses text into an enum ignoring
        /// case, and converts other values with Convert.ChangeType.
        /// </summary>
        private static T ConvertParameter(object parameter)
        {
            if (parameter == null)
            {
                return default;
            }
            if (parameter is T typed)
            {
                return typed;
            }
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (targetType.IsEnum && parameter is string enumText)
            {
                return (T)Enum.Parse(targetType, enumText, true);
            }
            return (T)Convert.ChangeType(parameter, targetType, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
