using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace IxbeLix.Repository.Service;

using System;
using System.Text;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using IxbeLix.Common.Exceptions;

/// <summary>
/// Handles conversion from plain text to encrypted values and back.
/// </summary>
internal class CryptoUtil
{
    /// <summary>
    /// Static key used for encryption and decryption.
    /// To force an update, increment the scheme number in SchemeHeader by one.
    /// </summary>
    private static readonly byte[] s_key = new byte[32]; // Placeholder for the 32-byte encryption key.

    /// <summary>
    /// "Scheme Header" at the start of encrypted values to confirm the scheme
    /// and prevent decryption vulnerability attacks.
    /// </summary>
    private static readonly byte[] s_schemeHeader = new byte[] { 0x00, 0x00, 0x01 };

    /// <summary>
    /// Setup and return the encryption provider.
    /// </summary>
    /// <returns>Encryption Provider</returns>
    private static SymmetricAlgorithm GetProvider()
    {
        // A new provider generates a fresh random IV for each instance; Encrypt relies on this for
        // a distinct IV per value.
        SymmetricAlgorithm encryptionProvider = new AesCryptoServiceProvider()
        {
            Key = s_key
        };

        return encryptionProvider;
    }

    /// <summary>
    /// Encryptes data into base64 format
    /// </summary>
    /// <param name="data">Data to be encrypted</param>
    /// <returns>Encrypted data in base64 format</returns>
    public static string Encrypt(string data)
    {
        // UTF-16 encoding; Decrypt(string) must use the same encoding.
        return Convert.ToBase64String(Encrypt(Encoding.Unicode.GetBytes(data)));
    }

    /// <summary>
    /// Encryptes data into bytes
    /// </summary>
    /// <param name="data">Data to be encrypted</param>
    /// <returns>Encrypted data in bytes</returns>
    public static byte[] Encrypt(byte[] data)
    {
        // Output layout: scheme header, then IV (16 bytes for AES), then ciphertext, e.g. 3 + 16 +
        // 16 = 35 bytes for input up to 15 bytes.
        MemoryStream mem = new MemoryStream();
        SymmetricAlgorithm encryptionProvider = GetProvider();

        //Write the scheme header
        mem.Write(s_schemeHeader, 0, s_schemeHeader.Length);

        //Write IV
        mem.Write(encryptionProvider.IV, 0, encryptionProvider.IV.Length);

        //Write Encrypted Data
        using (CryptoStream encStream = new CryptoStream(mem, encryptionProvider.CreateEncryptor(),
            CryptoStreamMode.Write))
        {
            encStream.Write(data, 0, data.Length);
            // Flushing the final block writes the padding before the buffer is copied out; reading
            // mem earlier would lose the last block.
            encStream.FlushFinalBlock();
            return mem.ToArray();
        }
    }

    /// <summary>
    /// Determins if specified data is encrypted or not.
    /// </summary>
    /// <param name="data">The data that may or may not be encrypted</param>
    /// <returns>True if the data is encrypted</returns>
    public static bool IsSupported(string data)
    {
        // Throws FormatException on non-base64 input rather than returning false.
        return IsSupported(Convert.FromBase64String(data));
    }

    /// <summary>
    /// Determins if specified data is encrypted or not.
    /// </summary>
    /// <param name="data">The data that may or may not be encrypted</param>
    /// <returns>True if the data is encrypted</returns>
    public static bool IsSupported(byte[] data)
    {
        // Only the header is checked, so any data that starts with those bytes counts as
        // supported.
        if (data.Length < s_schemeHeader.Length) //Lenth not long enough to even check header for encryption scheme
        {
            return false;
        }

        byte[] dataHeader = new byte[s_schemeHeader.Length];
        Array.Copy(data, 0, dataHeader, 0, s_schemeHeader.Length);

        return StructuralComparisons.StructuralEqualityComparer.Equals(dataHeader, s_schemeHeader);
    }

    /// <summary>
    /// Decrypts data in base64 format
    /// </summary>
    /// <param name="base64">Data to be de-crypted</param>
    /// <returns>De-crypted data</returns>
    public static string Decrypt(string base64)
    {
        if (base64 == null)
        {
            throw new RuleException("base64 arg is null");
        }
        var decryptedBytes = Decrypt(Convert.FromBase64String(base64));
        return Encoding.Unicode.GetString(decryptedBytes);
    }

    /// <summary>
    /// De-crypts data
    /// </summary>
    /// <param name="data">Data to be de-crypted</param>
    /// <returns>De-crypted data</returns>
    public static byte[] Decrypt(byte[] data)
    {
        // Rejects data without the header before any decryption is attempted.
        if (!IsSupported(data))
        {
            throw new InvalidOperationException("The specified data cannot be decrypted, as its format is unknown.");
        }

        //Strip header
        data = data.Skip(s_schemeHeader.Length).ToArray();

        MemoryStream mem = new MemoryStream(data);
        SymmetricAlgorithm decryptionProvider = GetProvider();

        //Read IV
        byte[] IV = new byte[decryptionProvider.IV.Length];
        // The IV sits directly after the header, with the same length the provider uses, so both
        // sides must use the same algorithm.
        mem.Read(IV, 0, decryptionProvider.IV.Length);
        decryptionProvider.IV = IV;

        //Write Decrypted Data
        using (CryptoStream decStream = new CryptoStream(mem, decryptionProvider.CreateDecryptor(),
            CryptoStreamMode.Read))
        {
            MemoryStream outStrm = new MemoryStream();
            decStream.CopyTo(outStrm);
            return outStrm.ToArray();
        }
    }
}
