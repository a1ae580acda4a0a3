/*
 * Turns text into Base64 ciphertext and back using Rijndael, with a key and IV derived from a
 * password. The public pair converts the text to UTF-16 bytes and derives 32 key bytes, then 16 IV
 * bytes, from the password and a fixed salt array. They then call the private byte-array
 * overloads, which stream the data through an encryptor or decryptor into memory.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Automizer
{
    public class Encryption
    {
        static private byte[] EncryptString(byte[] clearText, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearText, 0, clearText.Length);
            // Close flushes the final padded block, so reading ms before it would lose that block.
            // Example: "ab" gives 4 UTF-16 bytes, padded to one 16-byte block, which becomes 24
            // Base64 characters.
            cs.Close();
            return ms.ToArray();
        }

        static public string EncryptString(string clearText, string Password)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            byte[] textArray = new byte[] { // Initialisierung des Sicherheitsschlüssels
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, textArray);
            return System.Convert.ToBase64String(EncryptString(clearBytes,
                pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        static private byte[] DecryptString(byte[] cipherData,
            byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();

            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }

        public static string DecryptString(string cipherText, string Password)
        {
            byte[] cipherBytes = System.Convert.FromBase64String(cipherText);

            byte[] textArray = new byte[] { // Initialisierung des Sicherheitsschlüssels
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, textArray);
            // The key and IV must be requested in the same order as when encrypting, because each
            // GetBytes call continues the derived byte sequence.
            byte[] decryptedData = DecryptString(cipherBytes,
                            pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(decryptedData);

        }
    }
}
