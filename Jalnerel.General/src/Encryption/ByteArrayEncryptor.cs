using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Jalnerel.General.Encryption
{
    public static class ByteArrayEncryptor    
    {
        /// <summary>
        /// The crypto stream must be disposed before ToArray runs so that every block has been
        /// written into the memory stream.
        /// </summary>
        public static byte[] EncryptBytes(byte[] bytes, byte[] key, byte[] iv)
        {
            using (var stream = new MemoryStream())
            {                
                using (var encryptionStream = Encryptor.CreateEncryptionStream(stream, key, iv))
                {
                    encryptionStream.Write(bytes, 0, bytes.Length);
                    // Writes the last padded block; without it the trailing partial block would be
                    // missing from the output.
                    encryptionStream.FlushFinalBlock();
                }
                return stream.ToArray();
            }            
        }

        public static byte[] DecryptBytes(byte[] bytes, byte[] key, byte[] iv)
        {
            return DecryptBytes(bytes, key, iv, bytes.Length);
        }

        /// <summary>
        /// count trims the result to the original plaintext length, because zero padding makes the
        /// output a whole number of blocks. Example: 20 bytes encrypt to 32, so pass 20 to get them
        /// back.
        /// </summary>
        public static byte[] DecryptBytes(byte[] bytes, byte[] key, byte[] iv, int count)
        {
            // count must lie between 1 and the ciphertext length; zero and negative values are
            // refused.
            if (count <= 0 || count > bytes.Length)
            {
                throw new ArgumentException("Count does not fall within required range");
            }

            var originalLength = bytes.Length;
            using (var stream = new MemoryStream())
            {
                //create destination array with the ideal size to hold all decrypted data
                var bytesOut = new byte[originalLength];                

                //Write in all bytes from the provided array
                stream.Write(bytes, 0, originalLength);

                //Position seek to start of stream
                stream.Seek(0, SeekOrigin.Begin);

                using (var decryptionStream = Encryptor.CreateDecryptionStream(stream, key, iv))
                {
                    // The output buffer matches the ciphertext length, which is never smaller than
                    // the plaintext under this cipher setup. Read may return fewer bytes than asked,
                    // so it is called until the stream ends.
                    int read = 0, n;
                    while (read < bytesOut.Length && (n = decryptionStream.Read(bytesOut, read, bytesOut.Length - read)) > 0)
                    {
                        read += n;
                    }
                }

                // With zero padding the decrypted data ends in padding zeros, and only count tells
                // how many bytes are real.
                if (count < originalLength)
                {
                    //The user specified a size smaller than the value
                    //of original length. We will copy into a new array
                    //of the precise specified size to allow correct recovery of the data
                    var sizedArr = new byte[count];
                    Array.ConstrainedCopy(bytesOut, 0, sizedArr, 0, count);
                    return sizedArr;
                }

                //return the bytes
                return bytesOut;
            }
        }
    }
}
