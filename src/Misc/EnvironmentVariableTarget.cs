using System;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// Mirrors System.EnvironmentVariableTarget with the same numeric values, letting values
    /// round-trip as ints.
    /// </summary>
    public enum EnvironmentVariableTarget
    {
        /// <summary>
        /// The environment variable is stored in the environment block associated
        /// with the current process.
        /// </summary>
        Process = 0,

        /// <summary>
        /// The environment variable is stored in the set of environment variables
        /// reserved for the current user.
        /// </summary>
        User = 1,

        /// <summary>
        /// The environment variable is stored in the set of environment variables
        /// reserved for the local computer.
        /// </summary>
        Machine = 2
    }
}
