/*
 * Data-contract model of one log record holding an id, a timestamp, an action and a message, with
 * each setter raising PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    [DataContract]
    public class LogEntry : INotifyPropertyChanged
    {
        private int id;
        private DateTime time;
        private LogAction action;
        private string message;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves every field at its default: Time is DateTime.MinValue, Id is zero and Message is
        /// null.
        /// </summary>
        public LogEntry()
        {
        }

        /// <summary>
        /// Assigns through the properties, but no handler can be attached yet during construction,
        /// so no events are seen; Id stays zero.
        /// </summary>
        public LogEntry(LogAction action, string message)
        {
            // Stamped in UTC, so anything showing local time must convert it.
            Time = DateTime.UtcNow;
            Action = action;
            Message = message;
        }

        [DataMember]
        public int Id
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
        public DateTime Time
        {
            get { return time; }
            set
            {
                // DateTime equality compares ticks only, not Kind, so a local and a UTC value with
                // equal ticks count as unchanged.
                if (value != this.time)
                {
                    this.time = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Time"));
                }
            }
        }

        [DataMember]
        public LogAction Action
        {
            get { return action; }
            set
            {
                if (value != this.action)
                {
                    this.action = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Action"));
                }
            }
        }

        [DataMember]
        public string Message
        {
            get { return message; }
            set
            {
                if (value != this.message)
                {
                    this.message = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Message"));
                }
            }
        }
    }
}
