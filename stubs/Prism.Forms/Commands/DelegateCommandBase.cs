// Stand-in for Prism's DelegateCommandBase (Prism.Core): ICommand whose CanExecute follows view-model properties.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Common part of <see cref="DelegateCommand"/> and <see cref="DelegateCommand{T}"/>: raises
    /// <see cref="CanExecuteChanged"/> on the thread that created the command, and re-raises it whenever an
    /// observed property changes.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext synchronizationContext;

        protected DelegateCommandBase()
        {
            synchronizationContext = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        void ICommand.Execute(object parameter)
        {
            ExecuteCommand(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecuteCommand(parameter);
        }

        protected abstract void ExecuteCommand(object parameter);

        protected abstract bool CanExecuteCommand(object parameter);

        /// <summary>
        /// Re-raises <see cref="CanExecuteChanged"/> whenever a property named in <paramref name="propertyExpression"/>
        /// changes on the object that holds it (for <c>() => CanNavigate</c>: the view model's CanNavigate).
        /// </summary>
        protected internal void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression
                ?? throw new ArgumentException("The expression must name a property, as in () => SomeProperty.", nameof(propertyExpression));
            while (member != null)
            {
                var propertyName = member.Member.Name;
                var owner = member.Expression is ConstantExpression constant
                    ? constant.Value
                    : member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
                if (owner is INotifyPropertyChanged notifier)
                {
                    notifier.PropertyChanged += (sender, args) =>
                    {
                        if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == propertyName)
                        {
                            RaiseCanExecuteChanged();
                        }
                    };
                }
                member = member.Expression as MemberExpression;
            }
        }
    }
}
