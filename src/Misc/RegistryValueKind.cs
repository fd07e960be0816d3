using System;

namespace PCSpeedUp.Misc
{
    /// <summary>
    /// Numbers follow the Windows registry type codes (REG_SZ 1, REG_DWORD 4, REG_QWORD 11), hence
    /// the gaps at 5, 6 and 8 to 10.
    /// </summary>
    public enum RegistryValueKind
    {
        /// <summary>
        /// An unsupported registry data type.
        /// Use this value to specify that you are using a data type not supported by the enumeration.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Indicates the value of "" in the registry value is string type; that is, string terminated by a null character.
        /// </summary>
        String = 1,

        /// <summary>
        /// Indicates an extended-string value, which contains unexpanded references to environment variables that are
        /// expanded when the value is retrieved.
        /// </summary>
        ExpandString = 2,

        /// <summary>
        /// Indicates that the value of "" in the registry value is binary data in any form.
        /// </summary>
        Binary = 3,

        /// <summary>
        /// Indicates that the value of "" in the registry value is a number type; that is, 32 bits in length.
        /// </summary>
        DWord = 4,

        /// <summary>
        /// Indicates that the value of "" in the registry value is an array of strings.
        /// </summary>
        MultiString = 7,

        /// <summary>
        /// Indicates that the value of "" the registry value is a 64-bit binary number.
        /// </summary>
        QWord = 11
    }
}
