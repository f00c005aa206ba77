using System.Collections;
using System.Threading.Tasks;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Controls
{
    /// <summary>
    /// What list views with incremental loading share: how many rows before the end a new page
    /// is asked for, and how the last rows reached the list.
    /// </summary>
    public static class ListViewBehavior
    {
        /// <summary>
        /// Rows before the end of the list at which the next page is loaded, unless a behaviour
        /// sets its own ItemTreshold.
        /// </summary>
        public const int DefaultItemTreshold = 5;

        public enum BehaviorState
        {
            /// <summary>
            /// Nothing has reached the list yet.
            /// </summary>
            None,

            /// <summary>
            /// A row appeared as the user scrolled.
            /// </summary>
            CellAppearing,

            /// <summary>
            /// A page of items was pushed into the list at once.
            /// </summary>
            ItemsPushed
        }
    }

    /// <summary>
    /// The view model of a list that loads page by page: the items loaded so far and the next
    /// page.
    /// </summary>
    public abstract class IncrementalLoadingViewModel : BindableBase
    {
        private IList _list;

        /// <summary>
        /// The items loaded so far; null until the first page is in.
        /// </summary>
        public IList List
        {
            get => _list;
            protected set => SetProperty(ref _list, value);
        }

        /// <summary>
        /// False once the last page is in.
        /// </summary>
        public bool HasMoreItems { get; protected set; } = true;

        /// <summary>
        /// Loads the next page into List and answers how many items it added.
        /// </summary>
        public abstract Task<int> LoadMoreItemsAsync();
    }

    /// <summary>
    /// Loads the next page of its list view's IncrementalLoadingViewModel (the list's binding
    /// context) when the rows near the end are shown.
    /// </summary>
    public class IncrementalLoadingBehavior : Behavior<ListView>
    {
        private ListView _listView;

        /// <summary>
        /// Rows shown since the last page request; the list view's handler counts it down from
        /// the threshold.
        /// </summary>
        public int _treshold = ListViewBehavior.DefaultItemTreshold;

        /// <summary>
        /// Rows before the end at which the next page is loaded; -1 takes the default.
        /// </summary>
        public int ItemTreshold { get; set; } = -1;

        /// <summary>
        /// True while a page is being loaded.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// How the last rows reached the list.
        /// </summary>
        public ListViewBehavior.BehaviorState LastItemPushedState { get; private set; }

        /// <summary>
        /// Items the last page added.
        /// </summary>
        public int CountPush { get; private set; }

        /// <summary>
        /// Asks the view model for the next page, unless one is loading or the last is in.
        /// </summary>
        public async void LoadMoreDataIfItIsAvailable()
        {
            if (IsLoading || !(BindingContext is IncrementalLoadingViewModel viewModel) || !viewModel.HasMoreItems)
            {
                return;
            }

            IsLoading = true;
            try
            {
                CountPush = await viewModel.LoadMoreItemsAsync();
                LastItemPushedState = ListViewBehavior.BehaviorState.ItemsPushed;
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnListBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _listView?.BindingContext;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            LastItemPushedState = ListViewBehavior.BehaviorState.CellAppearing;
        }
    }
}
