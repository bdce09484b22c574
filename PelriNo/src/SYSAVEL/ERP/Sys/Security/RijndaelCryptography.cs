using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SYSAVEL.ERP.Sys.Security
{
    /// <summary>
    /// Encrypts and decrypts the passwords the settings objects store, with Rijndael (AES, 256-bit
    /// key) and a fresh IV per value, which is kept in front of the ciphertext. The key belongs to
    /// this installation: it is made at random on first use and kept in the local application
    /// data folder, so values encrypted here only decrypt here.
    /// </summary>
    public static class RijndaelCryptography
    {
        private static byte[] _key;

        private static byte[] Key => _key ?? (_key = LoadKey());

        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static byte[] LoadKey()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PelriNo");
            string path = Path.Combine(folder, "cryptography.key");
            if (File.Exists(path))
                return Convert.FromBase64String(File.ReadAllText(path));
            byte[] key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(key);
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, Convert.ToBase64String(key));
            return key;
        }
    }
}
