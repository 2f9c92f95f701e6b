/*
 * A message shown to the user, fixed after construction. Each entry gets a fresh Guid and the
 * local time when it is created. Equality and hashing use only that Guid, so two entries with
 * identical text are still distinct.
 */
using System;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// A message entry including a unique GUID, timestamp, severity, and visible description.
    /// </summary>
    public class MessageEntry
    {
        /// <summary>
        /// Short form for a single occurrence with no description.
        /// </summary>
        public MessageEntry( MessageSeverity severity, string message ) : this( severity, message, null, 1 )
        {}

        public MessageEntry( MessageSeverity severity, string message, string description, int repeats )
        {
            this.Id = Guid.NewGuid();
            this.Severity = severity;
            this.Message = message;
            this.Description = description;
            this.Repeats = repeats;
            this.Time = DateTime.Now;
        }

        public Guid Id
        {
            get; private set;
        }

        public MessageSeverity Severity
        {
            get; private set;
        }

        public string Message
        {
            get; private set;
        }

        public string Description
        {
            get; private set;
        }

        public DateTime Time
        {
            get; private set;
        }
        
        public int Repeats
        {
            get; private set;
        }

        public override bool Equals(object obj)
        {
            // The exact runtime types must match. Id is set only from Guid.NewGuid, so an entry in
            // practice equals only itself.
            if( obj == null || GetType() != obj.GetType() )
                return false;

            return this.Id == ( (MessageEntry)obj ).Id;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
