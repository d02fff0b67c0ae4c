/*
 * Immutable pair: the Base64 RSA-encrypted GUID passphrase and the Base64 TripleDES ciphertext,
 * which EncryptMessage builds and DecryptMessage needs together.
 */
namespace PrivateMessaging.RSA.Models
{
	/// <summary>
	/// Encapsulates the returning result of a symmetric encrypted and arranged message 
	/// </summary>
	public class MessageResult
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

		public MessageResult(string Key, string Message)
		{
			keyValue = Key;
			messageValue = Message;
		}
	}
}
