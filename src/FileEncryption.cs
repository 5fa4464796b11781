/*
 * Encrypts a string into bytes and decrypts bytes back into a string with Rijndael in ECB mode and
 * PKCS7 padding, using one fixed key. The two methods must keep the same key, mode and padding, or
 * Decryption throws or returns the wrong text.
 */
using System.Security.Cryptography;
using System.Text;

public static class FileEncryption
{
	/// <summary>
	/// Its ASCII bytes become the key, so it must stay 16, 24 or 32 characters for Rijndael to
	/// accept it.
	/// </summary>
	private const string KEY = "YOUR_32_CHARACTER_ENCRYPTION_KEY";

	public static byte[] Encryption(string input) {
		// Decryption does not reverse this, so a round trip returns '+' wherever the input had a
		// space.
		input = input.Replace(" ", "+");
		byte[] inputArray = Encoding.UTF8.GetBytes(input);

		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Key = Encoding.ASCII.GetBytes(KEY);
		rijndael.Mode = CipherMode.ECB;
		rijndael.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rijndael.CreateEncryptor();
		// PKCS7 pads to whole 16-byte blocks: a 5-byte input gives 16 bytes, and a 16-byte input
		// gives 32.
		byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
		return resultArray;
	}

	public static string Decryption(byte[] input) {
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Key = Encoding.ASCII.GetBytes(KEY);
		rijndael.Mode = CipherMode.ECB;
		rijndael.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rijndael.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(input, 0, input.Length);
		return Encoding.UTF8.GetString(resultArray);
	}
}
