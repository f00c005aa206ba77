using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    /// <summary>
    /// A class or department of products on the items lookup: its name, and whether it is
    /// chosen for the benefit.
    /// </summary>
    public class AMCItemsViewModel : BindableBase
    {
        private bool _selected;

        public string Name { get; set; }

        /// <summary>
        /// The name, as the lookup lists a chosen class.
        /// </summary>
        public string ClassName => Name;

        /// <summary>
        /// The name, as the lookup lists a chosen department.
        /// </summary>
        public string DepartmentName => Name;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
