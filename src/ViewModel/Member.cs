/*
 * Holds one member's name, relationship, id and cardholder data, and raises PropertyChanged only
 * when Selected changes, so bound views can track selection.
 */
using System.ComponentModel;
using EvroRa.DTO;

namespace EvroRa.ViewModel
{
    public class Member : INotifyPropertyChanged
    {
        private bool _selected;

        public string FullName { get; set; }
        public string Relationship { get; set; }
        public string Id { get; set; }
        public CardholderDTO CardHolderData { get; set; }
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Skipping equal values means reassigning the current state sends no notification.
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged(this, "Selected");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(object sender, string propertyName)
        {
            // With no subscribers the event field is null, so calling it unchecked would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
