/*
 * Data-contract model of a product key: its key string, a count limit, an expiry time, product,
 * registration and key ids, and a list of group ids. Setters raise PropertyChanged on change,
 * except ProductId, which raises it on every assignment, and GroupMembership, which never raises
 * it. GetGroupMembershipString flattens the group list into one text value.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;

namespace LANVERIX.Models
{
    [DataContract]
    public class ProductKey : INotifyPropertyChanged
    {
        private Guid id;
        private string keyString;
        private int maxCount;
        private DateTime validTo;
        private Guid productId;
        private Guid registrationId;
        private Guid productKeyId;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Appends each Guid in its default format followed by a semicolon, so groups a and b give
        /// "a;b;" with a trailing separator, and an empty list gives an empty string; a null list
        /// throws.
        /// </summary>
        public string GetGroupMembershipString()
        {
            var sb = new StringBuilder();
            foreach (Guid g in GroupMembership)
                sb.Append(g).Append(';');
            return sb.ToString();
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
        public string KeyString
        {
            get { return keyString; }
            set
            {
                if (value != this.keyString)
                {
                    this.keyString = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KeyString"));
                }
            }
        }
        [DataMember]
        public int MaxCount
        {
            get { return maxCount; }
            set
            {
                // There is no range check, so zero or negative counts are stored as given.
                if (value != this.maxCount)
                {
                    this.maxCount = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaxCount"));
                }
            }
        }
        [DataMember]
        public DateTime ValidTo
        {
            get { return validTo; }
            set
            {
                // Compared by ticks only; Kind is ignored when deciding whether to notify.
                if (value != this.validTo)
                {
                    this.validTo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValidTo"));
                }
            }
        }
        [DataMember]
        public Guid ProductId
        {
            get { return productId; }
            set
            {
                // There is no equality check here, so assigning the same id still raises a
                // ProductId change.
                this.productId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProductId"));
            }
        }
        [DataMember]
        public Guid RegistrationId
        {
            get { return registrationId; }
            set
            {
                if (value != this.registrationId)
                {
                    this.registrationId = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegistrationId"));
                }
            }
        }
        [DataMember]
        public Guid ProductKeyId
        {
            get { return productKeyId; }
            set
            {
                if (value != this.productKeyId)
                {
                    this.productKeyId = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProductKeyId"));
                }
            }
        }
        /// <summary>
        /// Auto-property with no change notification: adding or removing ids, or replacing the
        /// list, raises no PropertyChanged.
        /// </summary>
        [DataMember]
        public List<Guid> GroupMembership { get; set; } = new List<Guid>();
    }
}
