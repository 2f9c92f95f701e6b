/*
 * Identifies a plugin by name and Version, read from or written as "name, major.minor" text.
 * Equals, GetHashCode and the == operators compare both parts, which lets it serve as a lookup
 * key.
 */
using System;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// A unique string-based identifier for a plugin in assembly name notation, i.e. name + culture + keytoken.
    /// </summary>
    public class PluginId
    {
        /// <summary>
        /// Initialize from name.
        /// </summary>
        public PluginId(string name)
        {
            // Splits only at the first comma, so "TestHost, 1.0" gives the name "TestHost" and
            // version 1.0. With no comma the version defaults to 1.0.0.0.
            var components = name.Split( ',' , 2);
            this.Name = components[ 0 ].Trim();
            this.Version = components.Length > 1 ? Version.Parse( components[ 1 ] ) : new Version( 1, 0, 0, 0 );
        }

        public PluginId( string name, string version )
        {
            this.Name = name;
            this.Version = Version.Parse( version );
        }

        public PluginId( string name, Version version )
        {
            this.Name = name;
            this.Version = version ?? new Version( 1, 0, 0, 0 );
        }

        public string Name
        {
            get;
            private set;
        }

        public Version Version
        {
            get;
            private set;
        }

        public string FullName
        {
            get
            {
                return FormatFullName( Name, Version );
            }
        }

        public override bool Equals(object obj)
        {
            var otherPluginId = obj as PluginId;
            if (otherPluginId == null)
                return false;

            return Name == otherPluginId.Name && Version == otherPluginId.Version;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ Version.GetHashCode();
        }

        public static string FormatFullName( string name, Version version )
        {
            return name + ", " + version.ToString( 2 );
        }

        public static bool operator ==( PluginId lhs, PluginId rhs )
        {
            // Object.Equals checks for null on either side before calling the override, so two
            // null ids compare equal.
            return Object.Equals( lhs, rhs );
        }

        public static bool operator !=( PluginId lhs, PluginId rhs )
        {
            return !( lhs == rhs );
        }
    }
}
