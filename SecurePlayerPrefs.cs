/*
 * Stores strings in PlayerPrefs encrypted through DESEncryption under a password. A missing key or
 * a failed decryption reads back as an empty string.
 */
using UnityEngine;

public static class SecurePlayerPrefs
{
    private static readonly IEncryption encryption = new DESEncryption();

    public static string GetString(string key, string password)
    {
        string plainText;
        return encryption.TryDecrypt(PlayerPrefs.GetString(key, string.Empty), password, out plainText) ? plainText : string.Empty;
    }

    public static void SetString(string key, string value, string password)
    {
        PlayerPrefs.SetString(key, encryption.Encrypt(value, password));
    }
}
