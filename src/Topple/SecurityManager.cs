/*
 * Encrypts strings to bytes and back using AES in CBC mode with a built-in 32-byte key, plus a
 * SHA-256 check on the plaintext. Encrypt writes a random IV followed by the ciphertext of hash
 * plus data, and Decrypt splits that layout apart, decrypts it and rejects any result whose hash
 * does not match.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Topple {
	public static class SecurityManager {
		/// <summary>
		/// Built once from a seed, so every run derives the same 32 bytes.
		/// </summary>
		private static byte[] keyArr = generateSecret(9001);
		private static int ivSize = 16;
		private static int hashLength = 32;
		
		/// <summary>
		/// Non-zero bytes are requested, so no IV byte is ever 0.
		/// </summary>
		private static byte[] randomIV() {
			byte[] iv = new byte[ivSize];
			using RandomNumberGenerator rng = RandomNumberGenerator.Create();
			rng.GetNonZeroBytes(iv);
			return iv;
		}

		private static byte[] concatArr(byte[] arr1, byte[] arr2) {
			byte[] concat = new byte[arr1.Length + arr2.Length];
			Array.Copy(arr1, 0, concat, 0, arr1.Length);
			Array.Copy(arr2, 0, concat, arr1.Length, arr2.Length);
			return concat;
		}

		/// <summary>
		/// Returns false on a length difference and otherwise compares byte by byte, stopping at
		/// the first mismatch.
		/// </summary>
		private static bool arrEqual(byte[] arr1, byte[] arr2) {
			if (arr1.Length != arr2.Length)
				return false;
			for (int i = 0; i < arr1.Length; i++) {
				if (arr1[i] != arr2[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Example: the 5-byte string "hello" becomes 37 plaintext bytes, which padding raises to
		/// 48, giving 64 bytes of output with the IV included.
		/// </summary>
		public static byte[] Encrypt(string data) {
			using AesManaged aes128 = new AesManaged();
			aes128.Key = keyArr;
			aes128.Mode = CipherMode.CBC;
			aes128.Padding = PaddingMode.PKCS7;
			aes128.IV = randomIV();
			byte[] rawData = Encoding.UTF8.GetBytes(data);
			using HashAlgorithm sha256 = SHA256.Create();
			byte[] hash = sha256.ComputeHash(rawData);
			byte[] hashData = concatArr(hash, rawData);
			using ICryptoTransform encryptor = aes128.CreateEncryptor();
			byte[] encrypted = encryptor.TransformFinalBlock(hashData, 0, hashData.Length);
			byte[] iv_encrypted = concatArr(aes128.IV, encrypted);
			return iv_encrypted;
		}
		
		/// <summary>
		/// The input must hold a 16-byte IV followed by the ciphertext; anything shorter than 16
		/// bytes produces a negative array length and throws.
		/// </summary>
		public static string Decrypt(byte[] data) {
			byte[] iv = new byte[ivSize];
			byte[] encrypted = new byte[data.Length - ivSize];
			Array.Copy(data, 0, iv, 0, ivSize);
			Array.Copy(data, ivSize, encrypted, 0, data.Length - ivSize);
			using AesManaged aes128 = new AesManaged();
			aes128.Key = keyArr;
			aes128.Mode = CipherMode.CBC;
			aes128.Padding = PaddingMode.PKCS7;
			aes128.IV = iv;
			using ICryptoTransform decryptor = aes128.CreateDecryptor();
			byte[] rawData = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
			byte[] hash = new byte[hashLength];
			// The first 32 decrypted bytes are the stored hash and the rest is the message.
			byte[] rest = new byte[rawData.Length - hashLength];
			Array.Copy(rawData, 0, hash, 0, hashLength);
			Array.Copy(rawData, hashLength, rest, 0, rest.Length);
			using HashAlgorithm sha256 = SHA256.Create();
			byte[] restHash = sha256.ComputeHash(rest);
			// A wrong key or altered bytes leave a hash that does not match, and the method throws
			// instead of returning text.
			if (!arrEqual(hash, restHash))
				throw new Exception("Decrypt hash mismatch");
			return Encoding.UTF8.GetString(rest);
		}

		/// <summary>
		/// Steps a simple integer sequence 32 times, halving and adding 11 when even or multiplying
		/// by 7 and adding 3 when odd, and keeps the low byte of each step.
		/// </summary>
		private static byte[] generateSecret(int seed) {
			int last = seed;
			byte[] arr = new byte[32];
			for (int i = 0; i < 32; i++) {
				if (last % 2 == 0) {
					last = last / 2 + 11;
				} else {
					last = last * 7 + 3;
				}
				arr[i] = (byte) (last % 256);
			}
			return arr;
		}
	}
}
