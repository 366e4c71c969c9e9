/*
 * Checks a plain password against a stored hash and makes new stored hashes. ValidatePassword uses
 * IsSecure to pick a path: a value shaped ':salt:hash' goes to the salted SHA256 check, and
 * anything else is treated as an unsalted MD5 hex digest. HashPassword writes the ':salt:hash'
 * form, and the SHA256 check rebuilds it from the stored salt, so both sides must keep the same
 * byte order and hex encoding.
 */
using Jalnerel.General.Encryption.Hashing;
using Jalnerel.General.Encryption;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnerel.Web.Account
{
    public class AccountPassword
    {
        /// <summary>
        /// Validate the given password is the same as the saved password
        /// </summary>
        /// <param name="savedPassword">The password hash saved in a database</param>
        /// <param name="password">The password to test</param>
        /// <returns>True if passwords are the same</returns>
        public bool ValidatePassword(string savedPassword, string password)
        {
            // Null or empty on either side returns false here; without this, a null password would
            // throw in Encoding.UTF8.GetBytes on the MD5 path.
            if (string.IsNullOrEmpty(savedPassword) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            // A value that passes IsSecure can still throw below: '::ab' has two colons but an
            // empty salt, and a salt with non-hex characters fails in Convert.ToByte.
            if (IsSecure(savedPassword))
            {
                return ValidateSHA256HashedPassword(savedPassword, password);
            }
            else
            {
                return ValidateMD5HashedPassword(savedPassword, password);
            }
        }

        /// <summary>
        /// Check if the password hash is in a secure format
        /// </summary>
        /// <param name="password">The password hash to check</param>
        /// <returns>True if the password hash is in a secure format</returns>
        public bool IsSecure(string password)
        {
            // The first character must be ':' and there must be exactly two colons; ':0aff:12cd'
            // passes, while '0aff:12cd' or ':a:b:c' fall to the MD5 path.
            if(!string.IsNullOrEmpty(password) && password[0] == ':') {
                return password.Count(x => x == ':') == 2;
            }
            return false;
        }

        /// <summary>
        /// Validate the given password is the same as the saved password hash
        /// </summary>
        /// <param name="savedPassword">The MD5 password hash saved in a database</param>
        /// <param name="password">The password to test</param>
        /// <returns>True if passwords are the same</returns>
        private bool ValidateMD5HashedPassword(string savedPassword, string password)
        {
            byte[] pwd = Encoding.UTF8.GetBytes(password);
            byte[] pwdHash = MD5.GetHash(pwd);
            string pwdHashAsString = BytesToHexString(pwdHash);
            return savedPassword.Equals(pwdHashAsString, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Convert the given bytes to a hex string
        /// </summary>
        /// <param name="bytes">Bytes an array of bytes</param>
        /// <returns>Given bytes in hex as a string</returns>
        private string BytesToHexString(byte[] bytes)
        {
            string results = "";
            foreach (byte thisByte in bytes)
            {
                // Each byte becomes exactly two lower-case hex digits, with a leading zero where
                // needed; {0x0A, 0xFF} gives '0aff', which HexStringToBytes turns back into the
                // same bytes.
                results += String.Format("{0:x2}", thisByte);
            }
            return results;
        }

        /// <summary>
        /// Convert the given hex string to bytes
        /// </summary>
        /// <param name="str">The hex string</param>
        /// <returns>The hex string converted to byte array</returns>
        private byte[] HexStringToBytes(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                throw new System.ArgumentException("Hex string is null or empty.");
            }
            if (str.Length % 2 != 0) {
                throw new System.ArgumentException("Hex string must contain an even number of characters.");
            }

            List<byte> results = new List<byte>();
            for (int i = 0; i < str.Length; i += 2)
            {
                byte thisByte = Convert.ToByte(str.Substring(i, 2), 16);
                results.Add(thisByte);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Validate the given password is the same as the saved password hash
        /// </summary>
        /// <param name="savedPassword">The SHA256 password hash saved in the database</param>
        /// <param name="password">The password to test</param>
        /// <returns>True if passwords are the same</returns>
        private bool ValidateSHA256HashedPassword(string savedPassword, string password)
        {
            // These checks repeat IsSecure's shape test, so a malformed value passed here gives an
            // ArgumentException rather than a false result.
            if (string.IsNullOrEmpty(savedPassword) || savedPassword[0] != ':') {
                throw new System.ArgumentException("Saved password value is empty or does not start with a ':' character.");
            }
            // Dropping the leading ':' first leaves 'salt:hash', so Split gives exactly two parts;
            // ':0aff:12cd' gives '0aff' and '12cd'.
            string[] pwdSplit = savedPassword.Substring(1).Split(':');
            if (pwdSplit.Length != 2) {
                throw new System.ArgumentException("Saved password value is not in the correct format");
            }

            string sSalt = pwdSplit[0];
            string sHash = pwdSplit[1];
            if(string.IsNullOrEmpty(sSalt) || string.IsNullOrEmpty(sHash)) {
                throw new System.ArgumentException("Saved password contains empty salt or hash password value.");
            }

            // A secure hash is only made from a password of at least 8 characters.
            if (password.Length < 8)
            {
                // HashPassword throws for this length, so a short password is reported as a
                // mismatch instead of an exception.
                return false;
            }

            byte[] bSalt = HexStringToBytes(sSalt);
            string pwdTest = HashPassword(bSalt, password);

            return pwdTest.Equals(savedPassword, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Returns a password hash for the given password
        /// </summary>
        /// <param name="password">The password to hash</param>
        /// <returns>A password hash</returns>
        public string HashPassword(string password)
        {
            // CreateSalt runs on every call, so the same password can give different stored
            // strings; compare them only through ValidatePassword, which reuses the stored salt.
            byte[] salt = CreateSalt();
            return HashPassword(salt, password);
        }

        /// <summary>
        /// Returns a password hash for the given password
        /// </summary>
        /// <param name="password">The password to hash</param>
        /// <returns>A password hash</returns>
        private string HashPassword(byte[] salt, string password)
        {
            if(string.IsNullOrEmpty(password)) {
                throw new ArgumentException("Password is null or an empty string.");
            }
            if(password.Length < 8) {
                throw new ArgumentException("Password too short, must be at least 8 characters in length.");
            }
            byte[] bPassword = Encoding.UTF8.GetBytes(password);
            // The hashed input is the salt bytes followed by the password bytes; swapping this
            // order would make every stored hash fail to validate.
            byte[] bHash = new byte[salt.Length + bPassword.Length];
            System.Buffer.BlockCopy(salt, 0, bHash, 0, salt.Length);
            System.Buffer.BlockCopy(bPassword, 0, bHash, salt.Length, bPassword.Length);
            
            byte[] hashedPwd = SHA256.GetHash(bHash);
            string sSalt = BytesToHexString(salt);
            string sHashPwd = BytesToHexString(hashedPwd);
            // The leading ':' and the middle ':' are what IsSecure and
            // ValidateSHA256HashedPassword look for; a salt of {0x0A, 0xFF} gives ':0aff:'
            // followed by the hash in hex.
            return string.Format(":{0}:{1}", sSalt, sHashPwd);
        }

        private byte[] CreateSalt()
        {
            // The salt length is not stored separately; validation recovers it from the hex length
            // of the stored salt.
            return RandomBytes.GetBytes(32);
        }
    }
}
