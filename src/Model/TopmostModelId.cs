/*
 * Wraps a string key for a top-level model with value equality. A null id is stored as an empty
 * string, so a null id and an empty id compare equal, and hashing never meets null.
 */
namespace Keysight.XFramework.Model
{
    /// <summary>
    /// Identifies a <see cref="TopmostModel"/>.
    /// </summary>
    public class TopmostModelId
    {
        public TopmostModelId( string id )
        {
            this.Id = id == null ? string.Empty : id;
        }

        public string Id
        {
            get; private set;
        }

        public override bool Equals(object obj)
        {
            if( !( obj is TopmostModelId ) )
                return false;

            return ((TopmostModelId)obj).Id == this.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
