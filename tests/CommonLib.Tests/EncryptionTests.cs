/*
 * Round-trip and failure tests for Database's string encryption, which uses the static Key and
 * Vector.
 */
using CommonLib.DataAccessLayer;
using System;
using System.Linq;
using Xunit;

namespace CommonLib.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void encryptThenDecryptWithCallerKeyGivesTextBack()
        {
            // Key and Vector are static and shared by every test, so they are saved first and
            // restored in finally even if an assert fails.
            byte[] oldKey = Database.Key, oldVector = Database.Vector;
            try
            {
                // A 32-byte key and a 16-byte vector, sizes AES accepts.
                Database.Key = Enumerable.Range(1, 32).Select(i => (byte)(i * 7)).ToArray();
                Database.Vector = Enumerable.Range(1, 16).Select(i => (byte)(i * 13)).ToArray();

                string encrypted = Database.EncryptToString("pilot secret");
                Assert.NotNull(encrypted);
                Assert.NotEqual("pilot secret", encrypted);
                Assert.Equal("pilot secret", Database.DecryptString(encrypted));
            }
            finally
            {
                Database.Key = oldKey;
                Database.Vector = oldVector;
            }
        }

        [Fact]
        public void placeholderKeyAndBadInputFail()
        {
            // With the default key and vector the string helpers return null, while EncryptAes
            // throws instead.
            Assert.Null(Database.EncryptToString("hello"));
            Assert.Null(Database.DecryptString("not encrypted"));
            Assert.Throws<ArgumentNullException>(() => Database.EncryptAes("", new byte[16], new byte[16]));
        }
    }
}
