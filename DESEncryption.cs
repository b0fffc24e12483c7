using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Output is base64 of the 8-byte random IV followed by DES ciphertext. The IV also serves as the
/// Rfc2898 salt for deriving the 8-byte key, so decryption recovers both from the first 8 bytes.
/// </summary>
public class DESEncryption : IEncryption
{
    /// <summary>
    /// Number of key derivation iterations.
    /// This is deliberately set pretty low here. Use a higher number on more modern platforms!
    /// </summary>
    private const int Iterations = 1000;

    /// <summary>
    /// Encrypts a ciphertext from a plaintext and a password.
    /// </summary>
    public string Encrypt(string plainText, string password)
    {
        // A null plaintext throws, but an empty one is allowed. It still gives the IV plus one
        // padding block: 16 bytes, or 24 base64 characters.
        if (plainText == null)
        {
            throw new ArgumentNullException("plainText");
        }
        // An empty password is reported as a null argument as well.
        if (string.IsNullOrEmpty(password))
        {
            throw new ArgumentNullException("password");
        }

        // Generate a new DESCryptoServiceProvider.
        DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
        // Generate a random IV.
        provider.GenerateIV();
        // Initialize a new Rfc2898DeriveBytes with the random IV as salt.
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, provider.IV, Iterations);
        // Derive a key with the random salt.
        byte[] key = pdb.GetBytes(8);

        // Create an output stream.
        using (MemoryStream outputStream = new MemoryStream())
        {
            // Create a cryptostream in write mode with our output stream and encryptor.
            using (CryptoStream stream = new CryptoStream(outputStream, provider.CreateEncryptor(key, provider.IV), CryptoStreamMode.Write))
            {
                // Write the IV. This is required for being able to decrypt it.
                outputStream.Write(provider.IV, 0, provider.IV.Length);
                // Encode our plaintext for writing.
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                // Write our plaintext.
                stream.Write(plainBytes, 0, plainBytes.Length);
                // Flush the final block.
                stream.FlushFinalBlock();
                // Return the output stream converted into a base64 string for easier interfacing.
                return Convert.ToBase64String(outputStream.ToArray());
            }
        }
    }

    /// <summary>
    /// Tries to decrypt a ciphertext using a password.
    /// </summary>
    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        // If there's no text to decrypt, it should fail.
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
        {
            // Empty input fails quietly with an empty result rather than throwing as Encrypt does.
            plainText = string.Empty;
            return false;
        }
        
        // Malformed base64, a wrong key that breaks the padding, and truncated data all end in the
        // catch below. The caller only sees false.
        try
        {
            // Convert our input cipherText to a base64 byte array
            var encryptedBytes = Convert.FromBase64String(cipherText);

            // Create a newInputStream
            using (MemoryStream inputStream = new MemoryStream(encryptedBytes))
            {
                // create a new des service provider
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                // Setup a salt byte array
                byte[] salt = new byte[8];
                // Read the salt from the input stream.
                inputStream.Read(salt, 0, salt.Length);
                // Create a derive bytes based on the password
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt, Iterations);
                // Create our key based on the salted password
                var key = pdb.GetBytes(8);

                // Create a new crypto stream from the input stream and a decryptor in read mode
                using (CryptoStream cryptoStream = new CryptoStream(inputStream, provider.CreateDecryptor(key, salt), CryptoStreamMode.Read))
                {
                    // Create a new stream reader based on the crypto stream.
                    using (StreamReader streamReader = new StreamReader(cryptoStream))
                    {
                        // Read the plaintext.
                        plainText = streamReader.ReadToEnd();
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Failure details go only to the console; plainText is still set because it is an out
            // parameter.
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }
}
