namespace Keysight.XFramework.Model
{
    /// <summary>
    /// A single hardware requirement that must be met by discovered <see cref="ResourceDescriptor"/>
    /// hardware.
    /// </summary>
    public class ResourceRequirement
    {
        /// <summary>
        /// The resource type this requirement identifies, i.e. "Vector Signal Generator", "AWG", etc.
        /// </summary>
        public string ResourceKind
        {
            get; set;
        }

        /// <summary>
        /// The name of the requirement, i.e. "LO Signal Generation", when the requirement is for something
        /// other than a general resource, i.e. VSG.
        /// </summary>
        public string RequirementName
        {
            get; set;
        }
    }
}
