using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    /// <summary>
    /// Stored inside its CheckOut, where the store gives it no id, so each renewal takes a new
    /// unique Id when it is created; the next renewal names it as its previous one.
    /// </summary>
    [DataContract]
    public class CheckOutRenewal : INotifyPropertyChanged
    {
        private Guid id = Guid.NewGuid();
        private DateTime renewalTime;
        private DateTime validTo;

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
        public DateTime RenewalTime
        {
            get { return renewalTime; }
            set
            {
                if (value != this.renewalTime)
                {
                    this.renewalTime = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RenewalTime"));
                }
            }
        }

        [DataMember]
        public DateTime ValidTo
        {
            get { return validTo; }
            set
            {
                if (value != this.validTo)
                {
                    this.validTo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValidTo"));
                }
            }
        }
    }
}
