/*
 * Holds one checkout as a serializable data contract. Its scalar properties raise PropertyChanged
 * only when a value actually changes, so bound views update only on real edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    /// <summary>
    /// One seat of a product key held by a session for a group. Id stays empty until the store's
    /// Insert gives it one.
    /// </summary>
    [DataContract]
    public class CheckOut : INotifyPropertyChanged
    {
        /// <summary>
        /// Unset fields read as Guid.Empty and DateTime.MinValue.
        /// </summary>
        private Guid id;
        private Guid groupId;
        private Guid productId;
        private Guid productKeyId;
        private Guid sessionId;
        private DateTime validTo;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public Guid Id
        {
            get { return id; }
            set
            {
                // The equality check keeps a repeated assignment from raising an event; the same
                // guard is used in every setter below.
                if (value != this.id)
                {
                    this.id = value;
                    // The name string must match the property's name for listeners to pick it up;
                    // with no subscribers the null-conditional call does nothing.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Id"));
                }
            }
        }

        [DataMember]
        public Guid GroupId
        {
            get { return groupId; }
            set
            {
                if (value != this.groupId)
                {
                    this.groupId = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupId"));
                }
            }
        }

        [DataMember]
        public Guid ProductId
        {
            get { return productId; }
            set
            {
                if (value != this.productId)
                {
                    this.productId = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProductId"));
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

        [DataMember]
        public Guid SessionId
        {
            get { return sessionId; }
            set
            {
                if (value != this.sessionId)
                {
                    this.sessionId = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SessionId"));
                }
            }
        }

        [DataMember]
        public DateTime ValidTo
        {
            get { return validTo; }
            set
            {
                // DateTime equality compares ticks only, so assigning the same instant with a
                // different Kind neither raises the event nor changes the stored Kind.
                if (value != this.validTo)
                {
                    this.validTo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ValidTo"));
                }
            }
        }

        /// <summary>
        /// Renews is a plain auto-property: adding renewals or replacing the list raises no
        /// PropertyChanged, and it starts as an empty list on construction.
        /// </summary>
        [DataMember]
        public List<CheckOutRenewal> Renews { get; set; } = new List<CheckOutRenewal>();
    }
}
