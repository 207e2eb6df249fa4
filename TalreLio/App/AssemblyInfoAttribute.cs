namespace App
{
    using System;

    /// <summary>
    /// Attribute carrying an assembly information string.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">
        /// The STR.
        /// </param>
        public AssemblyInfoAttribute(string str)
        {
        }

        #endregion
    }
}
