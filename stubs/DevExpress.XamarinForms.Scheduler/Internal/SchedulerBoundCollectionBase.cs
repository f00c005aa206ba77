// Stand-in for the bound item collection base of DevExpress.XamarinForms.Scheduler.Internal (package not served here)
// that 001's label and status collections derive from.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    /// <summary>
    /// Items of one kind, made from a source list of the app's objects through mappings
    /// (<see cref="CreateItemCore"/>). An item added later without a source object gets one from
    /// <see cref="CreateSourceObjectCore"/>, which is added to the source list too.
    /// </summary>
    public abstract class SchedulerBoundCollectionBase<T> : ObservableCollection<T>
        where T : SourceObjectContainer
    {
        IList boundSource;
        bool loading;

        protected SchedulerBoundCollectionBase(SchedulerDataStorage storage)
        {
            DataStorage = storage;
        }

        public SchedulerDataStorage DataStorage { get; }

        /// <summary>
        /// The mappings items are bound through; null while the collection is not bound to a source.
        /// </summary>
        protected MappingsBase Mappings { get; private set; }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// A new, empty source object for an item added without one; null keeps such items unbound.
        /// </summary>
        protected virtual object CreateSourceObjectCore()
        {
            return null;
        }

        protected abstract T CreateItemCore(object sourceObject);

        /// <summary>
        /// Replaces the items with one per object of <paramref name="source"/>, bound through
        /// <paramref name="mappings"/>.
        /// </summary>
        internal void Load(IEnumerable source, MappingsBase mappings)
        {
            loading = true;
            try
            {
                Clear();
                Mappings = mappings;
                boundSource = source as IList;
                foreach (var sourceObject in source)
                {
                    Add(CreateItemCore(sourceObject));
                }
            }
            finally
            {
                loading = false;
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (!loading && boundSource != null && item.SourceObject == null)
            {
                var sourceObject = CreateSourceObjectCore();
                if (sourceObject != null)
                {
                    item.WriteTo(sourceObject, Mappings);
                    boundSource.Add(sourceObject);
                }
            }
            base.InsertItem(index, item);
        }
    }
}
