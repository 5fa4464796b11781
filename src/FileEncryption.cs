using System.Security.Cryptography;
using System.Text;

public static class FileEncryption
{
	private const string KEY = "YOUR_32_CHARACTER_ENCRYPTION_KEY";

	public static byte[] Encryption(string input) {
		input = input.Replace(" ", "+");
		byte[] inputArray = Encoding.UTF8.GetBytes(input);

		RijndaelManaged tdes = new RijndaelManaged();
		tdes.Key = Encoding.ASCII.GetBytes(KEY);
		tdes.Mode = CipherMode.ECB;
		tdes.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = tdes.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
		return resultArray;
	}

	public static string Decryption(byte[] input) {
		RijndaelManaged tdes = new RijndaelManaged();
		tdes.Key = Encoding.ASCII.GetBytes(KEY);
		tdes.Mode = CipherMode.ECB;
		tdes.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = tdes.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(input, 0, input.Length);
		return Encoding.UTF8.GetString(resultArray);
	}
}
