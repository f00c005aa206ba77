// Stand-in for the base classes of DevExpress.XamarinForms.Scheduler.Internal (package not served here) that 001's
// mappings, items and recurrence editor view models derive from.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    /// <summary>
    /// Raises <see cref="PropertyChanged"/> when a property set through <see cref="SetProperty{T}"/> changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name of the property an expression such as <c>() => ((Mapping)null).FieldName</c> selects; the
        /// expression is not run.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// Stores <paramref name="value"/> and raises <see cref="PropertyChanged"/>, unless the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// An object that can be frozen: after <see cref="Freeze"/> its properties can no longer change.
    /// </summary>
    public abstract class FreezableBase : BindableBase
    {
        /// <summary>
        /// A collection that, once frozen, accepts no more changes and has frozen its items.
        /// </summary>
        public class FreezableCollectionBase<T> : ObservableCollection<T>
        {
            public bool IsFrozen { get; private set; }

            public void Freeze()
            {
                if (IsFrozen)
                {
                    return;
                }
                foreach (var item in this)
                {
                    (item as FreezableBase)?.Freeze();
                }
                IsFrozen = true;
            }

            protected override void InsertItem(int index, T item)
            {
                CheckNotFrozen();
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, T item)
            {
                CheckNotFrozen();
                base.SetItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                CheckNotFrozen();
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                CheckNotFrozen();
                base.ClearItems();
            }

            protected override void MoveItem(int oldIndex, int newIndex)
            {
                CheckNotFrozen();
                base.MoveItem(oldIndex, newIndex);
            }

            void CheckNotFrozen()
            {
                if (IsFrozen)
                {
                    throw new InvalidOperationException("The collection is frozen and cannot be changed.");
                }
            }
        }

        public bool IsFrozen { get; private set; }

        /// <summary>
        /// Runs <see cref="FreezeCore"/> (which may still set properties) and then freezes the object. Freezing twice
        /// does nothing.
        /// </summary>
        public void Freeze()
        {
            if (IsFrozen)
            {
                return;
            }
            FreezeCore();
            IsFrozen = true;
        }

        protected abstract void FreezeCore();

        /// <summary>
        /// Like <see cref="BindableBase.SetProperty{T}"/>, but a frozen object refuses the change.
        /// </summary>
        protected new bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("'" + propertyName + "' cannot be changed after the object is frozen.");
            }
            return base.SetProperty(ref field, value, propertyName);
        }
    }

    /// <summary>
    /// Base of view models: properties set through <see cref="SetProperty{T}(ref T, T, string)"/> raise
    /// <see cref="PropertyChanged"/> when they change.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, propertyName, null, null);
        }

        /// <summary>
        /// When the value changes: stores it, raises <see cref="PropertyChanged"/>, then calls
        /// <paramref name="changedCallback"/> and <paramref name="changedCallbackWithValues"/> (old value, new value).
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName, Action changedCallback, Action<T, T> changedCallbackWithValues)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            var oldValue = field;
            field = value;
            RaisePropertyChanged(propertyName);
            changedCallback?.Invoke();
            changedCallbackWithValues?.Invoke(oldValue, value);
            return true;
        }
    }

    public enum DailyRecurrenceType
    {
        EveryDay,
        EveryWeekday
    }

    public enum MonthlyRecurrenceType
    {
        OnDayNumber,
        OnDayOfWeek
    }

    public enum YearlyRecurrenceType
    {
        InMonth,
        InWeek
    }
}
