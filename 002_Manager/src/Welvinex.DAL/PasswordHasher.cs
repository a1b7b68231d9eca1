using System.Security.Cryptography;
using System.Text;

namespace Welvinex.DAL
{
    /// <summary>
    /// Salted password hashing (PBKDF2) for user credentials.
    /// </summary>
    public static class PasswordHasher
    {
        #region Fields

        private const int SALT_SIZE = 32;
        private const int HASH_SIZE = 32;
        private const int ITERATIONS = 10000;

        #endregion

        #region Functions

        /// <summary>
        /// Creates a new random salt.
        /// </summary>
        public static byte[] GetNewSalt()
        {
            var salt = new byte[SALT_SIZE];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            return salt;
        }

        /// <summary>
        /// Hashes the password with the salt.
        /// </summary>
        public static byte[] GetHashedPassword(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password ?? string.Empty), salt, ITERATIONS))
                return pbkdf2.GetBytes(HASH_SIZE);
        }

        /// <summary>
        /// Checks the password against a hash made by <see cref="GetHashedPassword"/> with the same salt.
        /// </summary>
        public static bool IsValidPassword(string password, byte[] salt, byte[] hashedPassword)
        {
            if (salt == null || hashedPassword == null)
                return false;

            var hash = GetHashedPassword(password, salt);
            if (hash.Length != hashedPassword.Length)
                return false;

            int difference = 0;
            for (int i = 0; i < hash.Length; i++)
                difference |= hash[i] ^ hashedPassword[i];
            return difference == 0;
        }

        #endregion
    }
}
