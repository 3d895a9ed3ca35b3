/*
 * Encrypts and decrypts whole byte arrays with DES, using one key and initialization vector held
 * in static fields, so Decrypt reverses Encrypt.
 */
using System.Security.Cryptography;

namespace ProgramRelayFBD
{
    internal sealed class CryptoService
    {
        public static byte[] Encrypt(byte[] inData)
        {
            // A new provider is created on each call, so the methods keep no state between calls.
            // TransformFinalBlock processes the entire input in one step, adding padding when
            // encrypting and removing it when decrypting.
            return new DESCryptoServiceProvider().CreateEncryptor(key, iv).TransformFinalBlock(inData, 0, inData.Length);
        }

        public static byte[] Decrypt(byte[] inData)
        {
            return new DESCryptoServiceProvider().CreateDecryptor(key, iv).TransformFinalBlock(inData, 0, inData.Length);
        }

        #region Private Fields

        private static readonly byte[] key = {
            0x01, 0x23, 0x45, 0x67,
            0x89, 0xab, 0xcd, 0xef
        };

        private static readonly byte[] iv = {
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00
        };

        #endregion Private Fields
    }

}
