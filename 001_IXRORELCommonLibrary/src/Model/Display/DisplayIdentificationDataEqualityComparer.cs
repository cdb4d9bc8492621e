using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Compares two <see cref="DisplayIdentificationData"/> objects to determine if they have
    /// equivalent LUID and display ID values.
    /// </summary>
    public class DisplayIdentificationDataEqualityComparer : IEqualityComparer<DisplayIdentificationData>
    {
        /// <summary>
        /// Compares two <see cref="DisplayIdentificationData"/> objects to determine if they have
        /// equivalent LUID and display ID values.
        /// </summary>
        /// <param name="x">The first instance of <see cref="DisplayIdentificationData"/>.</param>
        /// <param name="y">The second instance of <see cref="DisplayIdentificationData"/>.</param>
        /// <returns>A value indicating whether the LUID and display ID values are equivalent.</returns>
        public bool Equals(DisplayIdentificationData x, DisplayIdentificationData y)
        {
            // Two nulls count as equal and a null never equals a non-null record, so callers may
            // pass either argument as null.
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            // Display ids match ordinally, so case or culture differences make two records
            // unequal.
            return x.LuidPayload.Equals(y.LuidPayload) && x.DisplayId.Equals(y.DisplayId, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the hash code for the specified <see cref="DisplayIdentificationData"/>.
        /// </summary>
        /// <param name="obj">The <see cref="DisplayIdentificationData"/> for which to retrieve the hash code.</param>
        /// <returns>The hash code of the <see cref="DisplayIdentificationData"/>.</returns>
        public int GetHashCode(DisplayIdentificationData obj)
        {
            if (obj == null)
            {
                // Null hashes to zero, in line with Equals treating two nulls as equal.
                return 0;
            }

            // Sum then string concatenation: parts 1 and 2 with id "7" give "37". Different
            // records may collide, which is allowed. Checked arithmetic throws OverflowException
            // if the sum overflows.
            var identifier = checked(obj.LuidPayload.HighPart + obj.LuidPayload.LowPart) + obj.DisplayId;
            return identifier.GetHashCode();
        }
    }
}
