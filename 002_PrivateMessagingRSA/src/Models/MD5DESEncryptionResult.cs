/*
 * MD5DESController.Encrypt returns this immutable pair: the ASCII text of the MD5-derived key and
 * the Base64 ciphertext; both are set only by the constructor.
 */
namespace PrivateMessaging.RSA.Models
{
	/// <summary>
	/// Encapsulates the returning result of an MD5DES encryption
	/// </summary>
	public class MD5DESEncryptionResult
	{
		public string Key
		{
			get { return keyValue; }
		}

		public string Message
		{
			get { return messageValue; }
		}

		private string keyValue = string.Empty;
		private string messageValue = string.Empty;

		public MD5DESEncryptionResult(string Key, string Message)
		{
			keyValue = Key;
			messageValue = Message;
		}
	}
}
