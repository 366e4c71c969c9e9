/*
 * Exception thrown when a calculation is given a sequence with no elements.
 */
using System;

namespace Jalnerel.General.Collections
{
    public class EmptyListException : Exception
    {
        #region Constructors

        public EmptyListException()
            : base()
        {
        }

        #endregion
    }
}
