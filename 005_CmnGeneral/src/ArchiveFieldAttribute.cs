/*
 * Marks fields and properties for Archiveable and gives each one a sort key. When no explicit
 * order is given, the caller's source line number is used to build the key.
 */
using System;
using System.Runtime.CompilerServices;

namespace CmnGeneral
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public class ArchiveFieldAttribute : Attribute
    {
        public int SortOrder { get; private set; }

        public ArchiveFieldAttribute(
            int sortOrder = Int32.MaxValue, 
            [CallerLineNumber] int lineNumber = -1)
        {
            if (sortOrder == Int32.MaxValue)
            {
                // The default adds the caller's line number to a fixed base, so unnumbered members
                // sort among themselves by line. A sortOrder of Int32.MinValue does the same from
                // the lowest base.
                this.SortOrder = 2147383647 + lineNumber;
            }
            else if (sortOrder == Int32.MinValue)
            {
                this.SortOrder = Int32.MinValue + lineNumber;
            }
            else
            {
                this.SortOrder = sortOrder;
            }
        }
    }
}
