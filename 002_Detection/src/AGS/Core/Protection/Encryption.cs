using IXROREL.CommonLibrary.Util;

namespace AGS.Core.Protection
{
   /// <summary>
   /// Hands on to the common library's DataProtection, so the tray's stored values and handshake
   /// tokens read here and back.
   /// </summary>
   public static class Encryption
   {
      public static string Encrypt(string text) => DataProtection.Encrypt(text);

      public static string Decrypt(string encryptedText) => DataProtection.Decrypt(encryptedText);
   }
}
