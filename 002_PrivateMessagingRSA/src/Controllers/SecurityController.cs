/*
 * Builds hybrid messages. A fresh GUID passphrase encrypts the text through MD5DESController, and
 * the recipient's RSA public key encrypts that passphrase with OAEP padding. Initialize must run
 * first, because it creates the RSA provider, the symmetric controller and the encoder.
 * CreateNewRSAKeySet or LoadRSAKey must then fill privateKeyValue, which DecryptMessage loads back
 * into RSAController before it recovers the passphrase. Failures in Initialize and LoadRSAKey go
 * to ExceptionCaught, or are silently dropped when nobody subscribes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using PrivateMessaging.RSA.Models;
using PrivateMessaging.RSA.Models.Events;

namespace PrivateMessaging.RSA.Controllers
{
	public class SecurityController
	{
		#region Public Events and delegates
		public delegate void ExceptionCaughtEventHandler(object sender, SecurityEventArgs e);
		public event ExceptionCaughtEventHandler ExceptionCaught;
		#endregion

		#region Public properties and methods
		public string PublicKeyXML
		{
			get
			{
				// Passing false exports only the modulus and exponent.
				return RSAController.ToXmlString(false);
			}
		}

		public string PrivateKeyXML
		{
			get { return privateKeyValue; }
		}

		public void Initialize()
		{
			try
			{

				//Controlador de criptografia assimetrica
				RSAController = new RSACryptoServiceProvider();

				//Controlador de criptografia simetrica
				DESController = new MD5DESController();

				//Traduz texto para array de caracteres
				Encoder = new UTF8Encoding();
			}
			catch (Exception e)
			{
				//Notifica excessão a classe externa
				if (ExceptionCaught != null)
				{
					ExceptionCaught(this, new SecurityEventArgs("Initialize", e));
				}
			}
		}

		public void CreateNewRSAKeySet()
		{
			// A new RSACryptoServiceProvider already holds a random key pair; this saves it with
			// its private parameters.
			privateKeyValue = RSAController.ToXmlString(true);
		}

		public void LoadRSAKey(string privateKey)
		{
			try
			{

				RSAController.FromXmlString(privateKey);
				// The XML is exported again instead of storing the argument, so PrivateKeyXML
				// reflects what was actually loaded; after a failed load the earlier value stays.
				privateKeyValue = RSAController.ToXmlString(true);
			}
			catch (Exception e)
			{
				//Notifica excessão a classe externa
				if (ExceptionCaught != null)
				{
					ExceptionCaught(this, new SecurityEventArgs("LoadRSAKey", e));
				}
			}
		}

		/// <summary>
		/// Returns symmetric encrypted and arranged message 
		/// </summary>
		/// <returns>Message containing the public key asymmetric encrypted key
		/// and the symmetric encrypted message </returns>
		public MessageResult EncryptMessage(string Message, string PublicKey)
		{
			// The recipient's key goes into a controller of its own, so this one keeps its key set.
			using (RSACryptoServiceProvider publicKeyController = new RSACryptoServiceProvider())
			{
				publicKeyController.FromXmlString(PublicKey);
				string symetricKey = Guid.NewGuid().ToString();
				MD5DESEncryptionResult SymetricEncryptionResult = DESController.Encrypt(Message, symetricKey);
				// Only the ciphertext of the symmetric result is kept; the Key field sent is the
				// RSA-encrypted GUID.
				return new MessageResult(EncryptKey(symetricKey, publicKeyController), SymetricEncryptionResult.Message);
			}
		}

		public string KeyUsed
		{
			get { return KeyUsedValue; }
		}

		public string DecryptMessage(MessageResult Message)
		{
			try
			{
				// This fails when no key set was created or loaded, since privateKeyValue is then
				// empty.
				RSAController.FromXmlString (PrivateKeyXML);
				string key = DecryptKey(Message.Key);
				// The passphrase is recorded before symmetric decryption, so KeyUsed is set even
				// if that step throws.
				KeyUsedValue = key;
				// No DecryptionFailed handler is attached here, so bad ciphertext throws out of
				// this method.
				return DESController.Decrypt(Message.Message, key);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		#endregion

		#region Private Properties and methods


		private string EncryptKey(string Key, RSACryptoServiceProvider publicKeyController)
		{
			byte[] Plaintext = Encoder.GetBytes(Key);
			return Convert.ToBase64String(publicKeyController.Encrypt(Plaintext, true));
		}

		private string DecryptKey(string Key)
		{
			byte[] encrypted = Convert.FromBase64String(Key);
			// OAEP must match the padding used in EncryptKey.
			byte[] plaintext = RSAController.Decrypt(encrypted, true);
			return Encoder.GetString(plaintext);
		}
		#endregion

		#region Private Fields
		private string privateKeyValue = string.Empty;
		private string KeyUsedValue = string.Empty;
		private RSACryptoServiceProvider RSAController;
		private MD5DESController DESController;
		private UTF8Encoding Encoder;		
		#endregion
	}
}
