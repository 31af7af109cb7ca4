// Stand-in for the game's Org.BouncyCastle.Crypto.TlsExt.AEAD_Chacha20_Poly1305 helper, written
// from its call sites in TTServerConnection; it hands on to BouncyCastle's ChaCha20-Poly1305 AEAD
// (RFC 8439: 32-byte key, 12-byte nonce, 16-byte tag appended to the ciphertext).
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Org.BouncyCastle.Crypto.TlsExt
{
    public static class AEAD_Chacha20_Poly1305
    {
        public const int MacSize = 16;

        /// <summary>Encrypts input[offset .. offset+length) and writes ciphertext followed by the
        /// 16-byte tag to output starting at index 0. Returns the bytes written (length + 16).</summary>
        public static int Encrypt(byte[] input, int offset, int length, byte[] additionalData, byte[] nonce, byte[] key, byte[] output)
        {
            ChaCha20Poly1305 cipher = Create(true, additionalData, nonce, key);
            int written = cipher.ProcessBytes(input, offset, length, output, 0);
            written += cipher.DoFinal(output, written);
            return written;
        }

        /// <summary>Checks the tag of input[offset .. offset+length) (ciphertext followed by the
        /// 16-byte tag) and writes the plaintext to output starting at index 0. Returns the bytes
        /// written (length - 16). Throws InvalidCipherTextException when the tag does not match
        /// (tampered data, wrong key, nonce or additional data) or the input is shorter than the tag.</summary>
        public static int Decrypt(byte[] input, int offset, int length, byte[] additionalData, byte[] nonce, byte[] key, byte[] output)
        {
            if (length < MacSize)
            {
                throw new InvalidCipherTextException("data too short for the authentication tag");
            }
            ChaCha20Poly1305 cipher = Create(false, additionalData, nonce, key);
            int written = cipher.ProcessBytes(input, offset, length, output, 0);
            written += cipher.DoFinal(output, written);
            return written;
        }

        static ChaCha20Poly1305 Create(bool forEncryption, byte[] additionalData, byte[] nonce, byte[] key)
        {
            var cipher = new ChaCha20Poly1305();
            cipher.Init(forEncryption, new AeadParameters(new KeyParameter(key), MacSize * 8, nonce, additionalData));
            return cipher;
        }
    }
}
