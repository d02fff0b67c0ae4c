/*
 * Encrypts and decrypts text with TripleDES in ECB mode. The key is the 16-byte MD5 hash of the
 * ASCII bytes of a passphrase, and the ciphertext travels as Base64. Both methods share one static
 * TripleDES instance and one static MD5 instance across all objects, so each call sets Key and
 * Mode again before it builds a transform. A decryption failure goes to DecryptionFailed if anyone
 * subscribes; otherwise it is rethrown.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using PrivateMessaging.RSA.Models;

namespace PrivateMessaging.RSA.Controllers
{
	public class MD5DESController
	{
		#region Public properties and methods

		public delegate void DecryptionFailedEventHandler(object Sender, Exception e);
		public event DecryptionFailedEventHandler DecryptionFailed;

		public byte[] MD5Hash(string value)
		{
			// Characters outside ASCII become '?' before hashing, so passphrases that differ only
			// in such characters give the same key.
			return MD5.ComputeHash(Encoding.ASCII.GetBytes(value));
		}

		public MD5DESEncryptionResult Encrypt(string stringToEncrypt, string key)
		{
			DES.Key = MD5Hash(key);
			// This is the ASCII text of the raw hash bytes and is returned only as the result's
			// Key.
			string keyValue = Encoding.ASCII.GetString(DES.Key);
			DES.Mode = CipherMode.ECB;
			byte[] Buffer = Encoding.UTF8.GetBytes(stringToEncrypt);
			using (ICryptoTransform encryptor = DES.CreateEncryptor())
			{
				// UTF-8 plaintext is padded by TransformFinalBlock, then Base64-encoded.
				return new MD5DESEncryptionResult(keyValue, Convert.ToBase64String(encryptor.TransformFinalBlock(Buffer, 0, Buffer.Length)));
			}
		}

		public string Decrypt(string encryptedString, string DecryptedKey)
		{
			try
			{
				DES.Key = MD5Hash(DecryptedKey);
				DES.Mode = CipherMode.ECB;
				byte[] Buffer = Convert.FromBase64String(encryptedString);
				using (ICryptoTransform decryptor = DES.CreateDecryptor())
				{
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(Buffer, 0, Buffer.Length));
				}
			}
			catch (Exception ex)
			{
				if (DecryptionFailed != null)
				{
					DecryptionFailed(this, ex);
				}
				else
				{
					throw;
				}
			}
			// This is reached only when a subscribed handler took the failure, so callers get an
			// empty string.
			return "";
		}



		#endregion

		#region Private fields
		private static TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
		private static MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();

		#endregion

	}
}
