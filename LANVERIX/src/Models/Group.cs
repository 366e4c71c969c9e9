/*
 * Data-contract model of a group with an id, a name and a description. Each setter raises
 * PropertyChanged only when the new value differs from the stored one.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    [DataContract]
    public class Group : INotifyPropertyChanged
    {
        private string name;
        private string description;
        private Guid id;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public Guid Id
        {
            get { return id; }
            set
            {
                if (value != this.id)
                {
                    this.id = value;
                    // The event name is a literal string, so it must be kept matching the property
                    // name if the property is renamed.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Id"));
                }
            }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notification,
                // and assigning null over null raises nothing either.
                if (value != this.description)
                {
                    this.description = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
                }
            }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                if (value != this.name)
                {
                    this.name = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
    }
}
