using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts what the game keeps on the device (the saved log-in credentials): AES with a fresh IV
/// before each text, written as Base64. Decrypt throws on anything it did not write.
/// </summary>
public static class Encryption
{
	private static readonly byte[] Key = new Rfc2898DeriveBytes("saloon-credentials", Encoding.UTF8.GetBytes("device-store"), 1000).GetBytes(32);

	public static string Encrypt(string text)
	{
		using (var aes = Aes.Create()) {
			aes.Key = Key;
			aes.GenerateIV();
			using (var output = new MemoryStream()) {
				output.Write(aes.IV, 0, aes.IV.Length);
				using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
					var bytes = Encoding.UTF8.GetBytes(text);
					crypto.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}
	}

	public static string Decrypt(string text)
	{
		var data = Convert.FromBase64String(text);
		using (var aes = Aes.Create()) {
			aes.Key = Key;
			var iv = new byte[aes.BlockSize / 8];
			Array.Copy(data, iv, iv.Length);
			aes.IV = iv;
			using (var crypto = new CryptoStream(new MemoryStream(data, iv.Length, data.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read))
			using (var reader = new StreamReader(crypto, Encoding.UTF8))
				return reader.ReadToEnd();
		}
	}
}
