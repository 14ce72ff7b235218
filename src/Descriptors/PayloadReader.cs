/*
 * Decodes a stream that starts with a four-byte header: the first three bytes are skipped, and the
 * fourth, bitwise inverted, picks the steps to run. Bit 2 of the inverted value turns on DES
 * decryption of the remaining bytes into a static buffer. Bit 8 turns on Deflate decompression of
 * either that decrypted data or the input, into a second static buffer. With neither bit set, the
 * bytes after the header are returned unchanged. Both buffers are shared and reset by each call
 * that uses them, so the synchronized entry point holds one lock for the whole decode.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Descriptors
{
	internal class PayloadReader
	{
		private static readonly object lockObject;
		private static readonly int decryptBufferCapacity;
		private static readonly int inflateBufferCapacity;
		private static readonly MemoryStream decryptBuffer;
		private static readonly MemoryStream inflateBuffer;

		static PayloadReader()
		{
			MemoryStream tmpMemoryStream = null;
			MemoryStream tmpMemoryStream1 = null;
			int tmpInt = int.MaxValue;
			int tmpInt1 = int.MinValue;

			MemoryStream tmpMemoryStream2 = new MemoryStream(0);
			tmpMemoryStream = tmpMemoryStream2;

			MemoryStream tmpMemoryStream3 = new MemoryStream(0);
			tmpMemoryStream1 = tmpMemoryStream3;

			decryptBuffer = tmpMemoryStream;
			inflateBuffer = tmpMemoryStream1;
			decryptBufferCapacity = tmpInt;
			inflateBufferCapacity = tmpInt1;
			lockObject = new object();
		}

		/// <summary>
		/// Finds "PublicKeyToken=" in the display name, in either casing, and skips its 15
		/// characters. It then parses the next 16 hex digits as one 64-bit value. It returns null
		/// when the token is missing, reads "null" (first letter n or N), or cannot be parsed.
		/// </summary>
		private static byte[] GetPublicKeyToken(System.Reflection.Assembly assembly)
		{
			try
			{
				string fullName = assembly.FullName;
				int index = fullName.IndexOf("PublicKeyToken=");
				if (index < 0)
				{
					index = fullName.IndexOf("publickeytoken=");
				}

				if (index < 0) return null;

				index += 15;
				if (fullName[index] == 'n' || fullName[index] == 'N') return null;

				string tokenText = fullName.Substring(index, 16);
				long tokenValue = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);

				// On a little-endian machine GetBytes puts the low byte first, so reversing
				// restores the written order: "0123456789abcdef" gives bytes 01 23 45 67 89 ab cd
				// ef.
				byte[] token = BitConverter.GetBytes(tokenValue);
				Array.Reverse(token);
				return token;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// The lock covers all of DecodeStream because it writes into the static buffers that every
		/// call shares.
		/// </summary>
		internal static byte[] DecodeSynchronized(Stream input)
		{
			byte[] res;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				res = DecodeStream(97, input);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}

			return res;
		}

		internal static byte[] DecodeWithFallback(long tag, Stream input)
		{
			try
			{
				return DecodeSynchronized(input);
			}
			catch (System.Security.HostProtectionException)
			{
				// Runs the same decode without the lock when taking the monitor raises
				// HostProtectionException.
				return DecodeStream(97, input);
			}
		}

		internal static byte[] DecodeStream(long tag, Stream input)
		{
			Stream current = input;
			MemoryStream result = null;

			for (int i = 1; i < 4; ++i) input.ReadByte();
			// At end of stream ReadByte returns -1, which becomes 0xFFFF; after inversion that is
			// 0, so no step runs.
			ushort flags = (ushort)input.ReadByte();

			// Example: a stored 0xFD becomes 0xFF02, so bit 2 is set and bit 8 is clear, and only
			// decryption runs.
			flags = (ushort)~flags;

			if ((flags & 2) != 0)
			{
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();

				// DES takes an 8-byte IV and an 8-byte key, read straight after the header.
				byte[] iv = new byte[32 / 4];
				input.Read(iv, 0, 32 / 4);
				des.IV = iv;

				byte[] key = new byte[32 / 4];
				int keyRead = input.Read(key, 0, 32 / 4);
				bool keyIsEmpty = true;
				foreach (var keyByte in key)
				{
					if (keyByte != 0)
					{
						keyIsEmpty = false;
						break;
					}
				}

				// When every key byte is zero, the executing assembly's public key token is used
				// as the key instead.
				if (keyIsEmpty)
				{
					key = GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
				}

				des.Key = key;

				if (decryptBuffer == null)
				{
					if (decryptBufferCapacity == int.MaxValue)
					{
						decryptBuffer.Capacity = (int)input.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptBufferCapacity;
					}
				}

				// Clearing the shared buffer stops bytes from a previous call from leaking into
				// this result.
				decryptBuffer.SetLength(0);
				decryptBuffer.Position = 0;

				System.Security.Cryptography.ICryptoTransform transform = des.CreateDecryptor();

				int inputBlockSize = transform.InputBlockSize;
				int outputBlockSize = transform.OutputBlockSize;

				byte[] outputBlock = new byte[transform.OutputBlockSize];
				byte[] inputBlock = new byte[transform.InputBlockSize];
				int written;
				int position = (int)input.Position;

				// A block is transformed here only while more than one block remains. With 16
				// bytes left and 8-byte blocks, one block goes through the loop and the last 8 go
				// to TransformFinalBlock, which strips the padding.
				while (position + inputBlockSize < input.Length)
				{
					int read = input.Read(inputBlock, 0, inputBlockSize);
					written = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
					decryptBuffer.Write(outputBlock, 0, written);
					position += inputBlockSize;
				}

				int lastRead = input.Read(inputBlock, 0, (int)(input.Length - position));

				byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));

				decryptBuffer.Write(finalBlock, 0, finalBlock.Length);

				current = decryptBuffer;
				// Rewinds so that Deflate reads the decrypted bytes from their start.
				current.Position = 0;
				result = decryptBuffer;
			}

			if ((flags & 8) != 0)
			{
				if (inflateBuffer == null)
				{
					if (inflateBufferCapacity == int.MinValue)
					{
						inflateBuffer.Capacity = (int)current.Length * 2;
					}
					else
					{
						inflateBuffer.Capacity = inflateBufferCapacity;
					}
				}

				inflateBuffer.SetLength(0);
				inflateBuffer.Position = 0;

				// Reads from the decrypted buffer when bit 2 was set; otherwise it reads from the
				// input, positioned just after the header.
				System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(current, System.IO.Compression.CompressionMode.Decompress);

				int chunkSize = 1000;
				byte[] chunk = new byte[chunkSize];
				int readCount;

				do
				{
					readCount = deflate.Read(chunk, 0, chunkSize);
					if (readCount > 0)
					{
						inflateBuffer.Write(chunk, 0, readCount);
					}
				}
				while (readCount >= chunkSize);

				result = inflateBuffer;
			}

			if (result != null)
			{
				// ToArray copies the data, so the returned array stays valid after later calls
				// reset the shared buffer.
				return result.ToArray();
			}
			else
			{
				byte[] buffer = new byte[input.Length - input.Position];
				int bufferRead = input.Read(buffer, 0, buffer.Length);

				return buffer;
			}
		}
	}
}
