using System;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// A flags enum; None must stay 0 so combinations test correctly.
    /// </summary>
    [Flags]
    public enum RegistryValueOptions
    {
        /// <summary>
        /// Provides no options for the value.
        /// </summary>
        None = 0,

        /// <summary>
        /// When retrieving the value, specifies that environment variable strings (for example,
        /// "%USERPROFILE%") do not expand.
        /// </summary>
        DoNotExpandEnvironmentNames = 1
    }
}
