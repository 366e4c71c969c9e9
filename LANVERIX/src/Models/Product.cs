/*
 * Data-contract model of a product with an id, a name and a byte-array pass code, raising
 * PropertyChanged when a setter stores a different value.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    [DataContract]
    public class Product : INotifyPropertyChanged
    {
        private Guid id;
        private string name;
        /// <summary>
        /// Holds the caller's array reference, and the getter hands out that same array, so callers
        /// can alter it in place.
        /// </summary>
        private byte[] passCode;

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
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Id"));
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

        [DataMember]
        public byte[] PassCode
        {
            get { return passCode; }
            set
            {
                // Arrays compare by reference: a new array with identical bytes still raises the
                // event, while changing bytes inside the stored array raises nothing.
                if (value != this.passCode)
                {
                    this.passCode = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PassCode"));
                }
            }
        }
    }
}
