/*
 * Turns a resource stream into plain bytes: the first byte holds flags, where bit 1 selects DES
 * decryption and a clear bit 2 selects Deflate decompression, applied in that order.
 */
using System;
using System.Linq;
using System.IO.Compression;
using System.IO;
using System.Security.Cryptography;

using System.Reflection;
using System.Resources;
using System.Windows.Forms;



namespace App.Login {
    class ResourceReader {
        public ResourceReader() { 
        }
        internal static byte[] DecryptAndInflate(Stream stream) {
			byte flags = (byte)stream.ReadByte();
			byte[] data = new byte[stream.Length-1];
			stream.Read(data,0,data.Length);
            // After the flag byte, encrypted data holds an 8-byte IV, then an 8-byte key, then the
            // ciphertext, so decryption starts at offset 16.
            if ((flags & 1) != 0) {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                Buffer.BlockCopy(data,0,iv,0,8);
                des.IV = iv;
				byte[] key = new byte[8];
                Buffer.BlockCopy(data,8,key,0,8);
				bool keyIsEmpty = true;
				foreach (var keyByte in key) {
					if (keyByte != 0) {
						keyIsEmpty = false;
						break;
					}
				}
				// When every key byte is zero, the executing assembly's public key token is used
				// as the key.
				if (keyIsEmpty)
					key = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();

                des.Key = key;

				data = des.CreateDecryptor().TransformFinalBlock(data,16, data.Length-16);
            }
			if((flags & 2) == 0) {
				try {
					var input = new MemoryStream(data);
					var deflate = new DeflateStream(input, CompressionMode.Decompress);
					// The output buffer starts at twice the compressed size and grows as needed;
					// if inflating throws, the data is returned as it stood before.
					var output = new MemoryStream((int)input.Length*2);
					int read, bufferSize=1000;
					byte[] buffer = new byte[bufferSize];
					do {
						read = deflate.Read(buffer, 0, bufferSize);
						if (read > 0)
							output.Write(buffer,0,read);
		            } while (read >= bufferSize);
					data = output.ToArray();
				} catch (Exception) {}
			}
            return data;
		}
    }
}
