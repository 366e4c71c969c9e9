/*
 * Creates Rijndael ciphers with fixed settings (128-bit blocks and key, CBC, zero padding) and
 * wraps caller streams in encrypting or decrypting crypto streams. PadKey and PadIV fit keys and
 * IVs to 16 bytes by cutting or zero-filling.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalnerel.General.Encryption
{
    public static class Encryptor
    {
        public static int CalculateEncryptedDataSize(int dataSize, int keySize) {
            // Rounds up to the next multiple of keySize and adds a whole block when already
            // aligned: 20 and 16 give 32, while 32 and 16 give 48.
            return dataSize + keySize - dataSize % keySize;
        }

        //Keys and vectors must be padded out to a certain size
        public static byte[] PadKey(byte[] key)
        {
            if (key.Length == 16)
            {
                return key;
            }
            // A 10-byte key becomes those bytes plus six zeros, and a 20-byte key keeps its first
            // 16.
            return PadArray(key, 16);
        }

        public static byte[] PadIV(byte[] iv)
        {
            if (iv.Length == 16)
            {
                return iv;
            }
            return PadArray(iv, 16);
        }

        private static byte[] PadArray(byte[] arr, int size) {
            var tmp = new byte[size];
            for (var i = 0; i < tmp.Length; i++)
            {
                tmp[i] = 0;
            }
            if (arr.Length > size)
            {
                Array.ConstrainedCopy(arr, 0, tmp, 0, size);
            }
            else
            {
                arr.CopyTo(tmp, 0);
            }
            return tmp;
        }

        #region Crypto Objects

        public static SymmetricAlgorithm CreateAlgorithm()
        {
            // Zero padding stores no length, so decryption leaves the trailing fill zeros in the
            // output.
            return new RijndaelManaged { BlockSize = 128, FeedbackSize = 128, KeySize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
        }

        public static SymmetricAlgorithm CreateAlgorithm(byte[] key, byte[] iv)
        {
            var encAlg = CreateAlgorithm();
            // The setters accept a 16, 24 or 32 byte key and only a 16 byte IV, and throw
            // CryptographicException otherwise.
            encAlg.Key = key;
            encAlg.IV = iv;
            return encAlg;
        }

        public static ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            var encAlg = CreateAlgorithm(key, iv);
            return encAlg.CreateEncryptor();
        }

        public static ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            var encAlg = CreateAlgorithm(key, iv);
            return encAlg.CreateDecryptor();
        }

        public static CryptoStream CreateEncryptionStream(Stream s, byte[] key, byte[] iv)
        {
            ICryptoTransform t = CreateEncryptor(key, iv);
            return new CryptoStream(s, t, CryptoStreamMode.Write);
        }

        public static CryptoStream CreateDecryptionStream(Stream s, byte[] key, byte[] iv)
        {
            ICryptoTransform t = CreateDecryptor(key, iv);
            return new CryptoStream(s, t, CryptoStreamMode.Read);
        }
        #endregion
    }
}
