namespace MIVOVEX.DataAccessLibrary.DBProtection
{
    /// <summary>
    /// Encrypts values stored in the database (AgsGameInfo Name/GameJSON) and the loader's handshake
    /// token with the common library's DataProtection, so one Decrypt reads both.
    /// </summary>
    public static class DataProtection
    {
        /// <summary>
        /// <paramref name="dbValue"/> is false for text that is not stored (the handshake token);
        /// both kinds get the same cipher, as the Detection library decrypts both the same way.
        /// </summary>
        public static string Encrypt(string text, bool dbValue = true) => global::IXROREL.CommonLibrary.Util.DataProtection.Encrypt(text);

        public static string Decrypt(string encryptedText) => global::IXROREL.CommonLibrary.Util.DataProtection.Decrypt(encryptedText);
    }
}
