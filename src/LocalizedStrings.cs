/*
 * Exposes three resource-string objects to bindings through instance properties, while the objects
 * themselves are static and so shared by every LocalizedStrings instance. Assigning any property
 * keeps nothing: the setter only raises PropertyChanged with that property's name, which makes
 * bound targets read the getter again and receive the same shared object.
 */
using PCSpeedUp.Resources;
using System.ComponentModel;

namespace PCSpeedUp
{
    public class LocalizedStrings : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once when the class is first used; no setter ever replaces them.
        /// </summary>
        private static MessagesLangs m_Messages = new MessagesLangs();
        private static StringLangs m_StringLangs = new StringLangs();
        private static Strings m_strings = new Strings();

        public MessagesLangs MessagesLangs
        {
            get
            {
                return m_Messages;
            }

            set
            {
                OnPropertyChanged("MessagesLangs");
            }
        }

        public StringLangs StringLangs
        {
            get
            {
                return m_StringLangs;
            }

            set
            {
                OnPropertyChanged("StringLangs");
            }
        }

        public Strings Strings
        {
            get
            {
                return m_strings;
            }

            set
            {
                OnPropertyChanged("Strings");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
