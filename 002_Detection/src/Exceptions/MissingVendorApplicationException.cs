/*
 * Exception type with the three usual constructors, all internal, so only code in this assembly
 * can create it.
 */
using System;

namespace Detection.Exceptions
{
   class MissingVendorApplicationException : Exception
   {
      internal MissingVendorApplicationException()
      {
      }

      internal MissingVendorApplicationException(string message)
         : base(message)
      {
      }

      internal MissingVendorApplicationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
   }
}
