/*
 * Exercises two controllers through xUnit facts: an RSA controller that creates or loads a key
 * set, encrypts for a given public key and decrypts with its own private key, and a passphrase
 * controller whose decrypt failure goes either to a DecryptionFailed listener or to the caller.
 * Test parallelization is turned off for the whole assembly, so these facts run one at a time.
 */
using System;
using PrivateMessaging.RSA.Controllers;
using PrivateMessaging.RSA.Models.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivateMessaging.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// Builds a ready controller in the order the tests rely on: Initialize first, then a fresh
        /// key set, so PublicKeyXML and PrivateKeyXML are filled.
        /// </summary>
        static SecurityController NewKeySet()
        {
            var controller = new SecurityController();
            controller.Initialize();
            controller.CreateNewRSAKeySet();
            return controller;
        }

        [Fact]
        public void MessageEncryptedForAPublicKeyDecryptsWithItsPrivateKey()
        {
            var receiver = NewKeySet();
            string publicKey = receiver.PublicKeyXML;
            var sender = NewKeySet();
            string senderKey = sender.PublicKeyXML;
            // Encrypts with the receiver's public key string, not with the sender's own keys.
            var encrypted = sender.EncryptMessage("hello there", publicKey);

            Assert.NotEqual("hello there", encrypted.Message);
            Assert.Equal("hello there", receiver.DecryptMessage(encrypted));
            // The sender keeps its own key set.
            Assert.Equal(senderKey, sender.PublicKeyXML);
            // Replacing the sender's key set here shows that the next round trip depends only on
            // the receiver's public key.
            sender.CreateNewRSAKeySet();
            // Text beyond ASCII comes back as it was.
            Assert.Equal("olá, Zoë: 5 €", receiver.DecryptMessage(sender.EncryptMessage("olá, Zoë: 5 €", publicKey)));

            // A private key saved from PrivateKeyXML and loaded into a new controller decrypts it too.
            var restored = new SecurityController();
            restored.Initialize();
            restored.LoadRSAKey(receiver.PrivateKeyXML);
            Assert.Equal("hello there", restored.DecryptMessage(encrypted));
        }

        [Fact]
        public void BadKeyGivenToLoadRSAKeyReachesExceptionCaught()
        {
            var controller = new SecurityController();
            controller.Initialize();
            SecurityEventArgs caught = null;
            controller.ExceptionCaught += (sender, e) => caught = e;

            // The call is not wrapped in Assert.Throws, so the malformed key must be reported
            // through ExceptionCaught rather than thrown.
            controller.LoadRSAKey("not a key");

            Assert.NotNull(caught);
            Assert.Equal("LoadRSAKey", caught.Origin);
        }

        [Fact]
        public void MD5DESEncryptThenDecryptWithTheSamePassphraseGivesTheTextBack()
        {
            var des = new MD5DESController();
            var encrypted = des.Encrypt("some text", "passphrase");

            Assert.Equal("some text", des.Decrypt(encrypted.Message, "passphrase"));
        }

        [Fact]
        public void MD5DESDecryptOfATextThatIsNotItsOutputRaisesDecryptionFailed()
        {
            var des = new MD5DESController();
            Exception failure = null;
            des.DecryptionFailed += (sender, e) => failure = e;

            // With a listener attached, bad input gives an empty string instead of an exception.
            Assert.Equal("", des.Decrypt("this is not base64!", "passphrase"));
            Assert.NotNull(failure);
            // With nobody listening, the failure reaches the caller instead of an empty text.
            Assert.Throws<FormatException>(() => new MD5DESController().Decrypt("this is not base64!", "passphrase"));
        }
    }
}
