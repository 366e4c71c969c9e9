/*
 * Data-contract model of a session record holding an id, an address string, a byte-array riid, an
 * establishment time and a validity flag. Create builds one stamped with the current UTC time, and
 * each setter raises PropertyChanged only when the stored value changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    [DataContract]
    public class Session : INotifyPropertyChanged
    {
        private Guid id;
        private byte[] riid;
        private string addr;
        private DateTime established;
        private bool isValid;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves Id at Guid.Empty, so any identifier must be assigned afterwards; the riid array
        /// is stored by reference.
        /// </summary>
        public static Session Create(string addr, byte[] riid, bool isValid)
        {
            return new Session()
            {
                Addr = addr,
                Established = DateTime.UtcNow,
                Riid = riid,
                IsValid = isValid
            };
        }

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
        public byte[] Riid
        {
            get { return riid; }
            set
            {
                // Arrays compare by reference: an array with equal content still notifies, and
                // in-place edits do not.
                if (value != this.riid)
                {
                    this.riid = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Riid"));
                }
            }
        }

        [DataMember]
        public string Addr
        {
            get { return addr; }
            set
            {
                if (value != this.addr)
                {
                    this.addr = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Addr"));
                }
            }
        }

        [DataMember]
        public DateTime Established
        {
            get { return established; }
            set
            {
                // Ticks-only comparison, so a DateTimeKind difference does not count as a change.
                if (value != this.established)
                {
                    this.established = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Established"));
                }
            }
        }

        [DataMember]
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                // When Create passes isValid as false, the field is already false, so nothing is
                // raised; with true, the event fires before any handler can be attached.
                if (value != this.isValid)
                {
                    this.isValid = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsValid"));
                }
            }
        }
    }
}
