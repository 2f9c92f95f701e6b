using System;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// Provides metadata about a <see cref="TopmostModel"/>.
    /// </summary>
    public class TopmostModelInfo
    {
        /// <summary>
        /// PluginApi that supplies this model.
        /// </summary>
        public PluginApi Plugin
        {
            get; set;
        }

        public ITopmostModelFactory Factory
        {
            get; set;
        }

        public string Id
        {
            get; set;
        }

        public string Label
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        /// <summary>
        /// Type the model plays as its role.
        /// </summary>
        public Type Role
        {
            get; set;
        }

        /// <summary>
        /// If set, makes a licensed entitlement request to enable this <see cref="TopmostModel"/>.
        /// If not set, the model is always licensed for customers to use.
        /// </summary>
        public bool IsLicensed
        {
            get; set;
        }

        /// <summary>
        /// Requirements of hardware to use a specific <see cref="TopmostModel"/>.
        /// </summary>
        public ResourceRequirements ResourceRequirements
        {
            get; set;
        }
    }
}
