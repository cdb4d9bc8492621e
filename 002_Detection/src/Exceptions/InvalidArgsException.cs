/*
 * Exception for argument strings that do not parse into required values, as
 * AppxPackageDetector.ParseArgs throws.
 */
using System;

namespace Detection.Exceptions
{
   public class InvalidArgsException : Exception
   {
      public InvalidArgsException()
      {
      }

      public InvalidArgsException(string message) : base(message)
      {
      }

      public InvalidArgsException(string message, Exception innerException) : base(message, innerException)
      {
      }
   }
}
