/*
 * Selectable customer group for lists. It follows the same pattern as the group item: an optional
 * preselection, a copy of the source group, and SetSelection to toggle Selected and the light sky
 * blue or theme background. Both properties notify on every set.
 */
using System.ComponentModel;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CustomerGroupViewModel : CustomerGroup, INotifyPropertyChanged
    {
        private bool _selected;
        private Color _bgColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public CustomerGroupViewModel(CustomerGroup group, bool selected)
        {
            // A null group is allowed. The instance then carries only its selection state.
            if (selected)
                SetSelection();
            if (group != null)
                Utils.Copy(group, this);
        }

        public void SetSelection()
        {
            if (!Selected)
            {
                Selected = true;
                BGColor = Color.LightSkyBlue;
            }
            else
            {
                Selected = false;
                BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; NotifyPropertyChanged("Selected"); }
        }

        public Color BGColor
        {
            get { return _bgColor; }
            set { _bgColor = value; NotifyPropertyChanged("BGColor"); }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
