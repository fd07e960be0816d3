using System;

namespace PCSpeedUp
{
    /// <summary>
    /// Values are explicit so stored or transmitted numbers stay stable if members are reordered.
    /// </summary>
    public enum ProblemType
    {
        Unknown = 0,
        Registry = 1,
        JunkFile = 2,
        DiskFragmentation = 3,
        Toolbar = 4
    }

    /// <summary>
    /// Describes one detected problem that can be selected for fixing.
    /// </summary>
    public interface IProblem
    {
        /// <summary>
        /// Gets or sets the type of problem that this class represents.
        /// This property is not part of the finalized design.  
        /// This was done to speed up prototyping.
        /// </summary>
        ProblemType Type
        {
            get;
            set;
        }
        
        /// <summary>
        /// Toggle that controls whether or not this problem
        /// is selected and considered for fixing.
        /// </summary>
        bool IsSelected
        {
            get;
            set;
        }
        string Status
        {
            get;
            set;
        }
        string Description
        {
            get;
            set;
        }
    }



}
