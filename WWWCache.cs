/*
 * Cache files live under persistentDataPath/WWWCache, each named by the uppercase hex SHA-1 of the
 * URL's UTF-8 bytes, so one URL always maps to the same file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class WWWCache
{
    public static string UrlToCachePath(string url)
    {
        string name = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
        return Path.Combine(Application.persistentDataPath, "WWWCache", name);
    }

    public static bool HasCachePath(string path)
    {
        return File.Exists(path);
    }

    public static void WriteCache(string url, byte[] data)
    {
        string path = UrlToCachePath(url);
        // WriteAllBytes needs the folder to exist, and CreateDirectory does nothing when it
        // already does.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    public static void DeleteCache(string url)
    {
        string path = UrlToCachePath(url);
        if (File.Exists(path))
            File.Delete(path);
    }
}
