/*
 * Selectable customer group item for lists. The constructor can preselect it and copies the source
 * item's data. SetSelection toggles Selected and swaps the background between light sky blue and
 * the theme's black or white. Selected, Hidden and BGColor raise PropertyChanged on every
 * assignment.
 */
using System.ComponentModel;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CustomerGroupItemViewModel : CustomerGroupItem, INotifyPropertyChanged
    {
        private bool _selected;
        private bool _hidden;
        private Color _bgColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public CustomerGroupItemViewModel(CustomerGroupItem item, bool selected)
        {
            // Selection is applied before the copy. A null item keeps only the selection state.
            if (selected)
                SetSelection();
            if (item != null)
                Utils.Copy(item, this);
        }

        /// <summary>
        /// Toggles the selection. Deselecting restores black in dark theme and white otherwise.
        /// </summary>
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

        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; NotifyPropertyChanged("Hidden"); }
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
