using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Extensions for the string data type.
/// </summary>
public static class TinyStringExtensions
{
	/// <summary>
	/// The Unix epoch, in UTC.
	/// </summary>
	public static readonly DateTime EpochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Passphrase the save files' key is derived from.
	/// </summary>
	const string SaveKeyPhrase = "TinySaveData";

	/// <summary>
	/// string.Format with this string as the format. Without arguments the string is returned as
	/// it is, so braces in it need no doubling.
	/// </summary>
	public static string Formatted(this string This, params object[] Args)
	{
		if (Args == null || Args.Length == 0)
			return This;
		return string.Format(This, Args);
	}

	static byte[] SaveKey()
	{
		return SHA256.HashData(Encoding.UTF8.GetBytes(SaveKeyPhrase));
	}

	/// <summary>
	/// AES encrypts the text with a new random IV; the result is the IV followed by the cipher
	/// text, in Base64.
	/// </summary>
	public static string EncryptString(this string This)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = SaveKey();
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(This);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] output = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(output, 0);
			cipher.CopyTo(output, aes.IV.Length);
			return Convert.ToBase64String(output);
		}
	}

	/// <summary>
	/// Reverses EncryptString. Text that is not Base64 of at least one block throws.
	/// </summary>
	public static string DecryptString(this string This)
	{
		byte[] input = Convert.FromBase64String(This);
		using (Aes aes = Aes.Create())
		{
			aes.Key = SaveKey();
			int ivLength = aes.BlockSize / 8;
			if (input.Length <= ivLength)
				throw new CryptographicException("The encrypted text is too short.");
			byte[] iv = new byte[ivLength];
			Array.Copy(input, iv, ivLength);
			byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(input, ivLength, input.Length - ivLength), iv);
			return Encoding.UTF8.GetString(plain);
		}
	}

	public static bool IsNullOrEmpty(this string This)
	{
		return string.IsNullOrEmpty(This);
	}

	/// <summary>
	/// Removes the last occurrence of the given text; the string is returned unchanged when the
	/// text is not in it. Example: "shop/buy/" without its last "/" gives "shop/buy".
	/// </summary>
	public static string RemoveLastOccurance(this string This, string text)
	{
		int index = This.LastIndexOf(text, StringComparison.Ordinal);
		return index < 0 ? This : This.Remove(index, text.Length);
	}
}
