// Stands in for CryptoPrefs, an outside script: PlayerPrefs with key names hashed (HMAC-SHA256) and values encrypted (AES-CBC, random IV) under a fixed key of our own.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CryptoPrefs
{
    private static readonly byte[] secret = SHA256.HashData(Encoding.UTF8.GetBytes("rhythm game stand-in prefs secret"));

    public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

    public static int GetInt(string key) => GetInt(key, 0);

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
            ? value
            : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = secret;
            var iv = aes.IV;
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv);
            var stored = new byte[iv.Length + cipher.Length];
            iv.CopyTo(stored, 0);
            cipher.CopyTo(stored, iv.Length);
            PlayerPrefs.SetString(hashedName(key), Convert.ToBase64String(stored));
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(hashedName(key), string.Empty);
        if (stored.Length == 0) return defaultValue;
        try
        {
            var data = Convert.FromBase64String(stored);
            using (var aes = Aes.Create())
            {
                aes.Key = secret;
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    private static string hashedName(string key) =>
        Convert.ToHexString(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(key)));
}
