/*
 * Extends the WPF Image control with an integer icon index and a default icon path, neither of
 * which the class itself applies to the image; only setting the path raises PropertyChanged.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace VideoTrimWpf
{
    public class talmedorIcon: Image
    {
        private int m_nIconIndex = 0;
        private string m_sIconPathDefault = "";
        public event PropertyChangedEventHandler PropertyChanged;

        public talmedorIcon( )
        {

        }
        public talmedorIcon( string sIconPathDefault )
        {
            // Goes through the setter, but no handler can be attached while the constructor runs,
            // so this notification reaches nobody.
            IconPathDefault = sIconPathDefault;
        }
        public int IconIndex
        {
            get
            {
                return m_nIconIndex;
            }
            set
            {
                m_nIconIndex = value;
            }
        }
        
        public string IconPathDefault
        {
            get
            {
                return m_sIconPathDefault;
            }
            set
            {
                m_sIconPathDefault = value;
                OnPropertyChanged("IconPathDefault");
            }
        }
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps a subscriber removed after the null check from
            // causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
