/*
 * Decodes strings from one byte table that is loaded once, in the static constructor, from an
 * embedded resource through ResourceReader.DecryptAndInflate; DecodeString reads the
 * length-prefixed UTF-16 entry at a given offset and returns it interned.
 */
using System.Text;

using System.Reflection;
using System.Resources;
using System.Windows.Forms;


namespace App.Login
{
	class EncodedStrings
	{
		internal static readonly byte[] encodedData;
		static EncodedStrings()
		{
			if (encodedData == null)
			{
				Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				System.IO.Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + assembly.GetName().Name);
				encodedData = ResourceReader.DecryptAndInflate(stream);
			}
		}
		public EncodedStrings()
		{
		}
		internal static string DecodeString(int index)
		{
			int length = 0;
			// A first byte of 0xxxxxxx is a one-byte length, 10xxxxxx starts a 14-bit length over
			// two bytes, and 11xxxxxx a 30-bit length over four; e.g. 0x81 0x04 gives 260 bytes,
			// which is 130 characters.
			if ((encodedData[index] & 0x80) == 0)
			{
				length = encodedData[index];
				index += 1;
			}
			else if ((encodedData[index] & 0x40) == 0)
			{
				length = ((encodedData[index] & ~0x80) << 8) | encodedData[index + 1];
				index += 2;
			}
			else
			{
				length =  ((encodedData[index] & ~0xc0) << 24) |
				((encodedData[index + 1]) << 16) |
				((encodedData[index + 2]) << 8) |
			(encodedData[index + 3]);
				index += 4;
			}
			if(length < 1) {return string.Empty;}
			string value = System.Text.Encoding.Unicode.GetString(encodedData, index, length);
			return string.Intern(value);
		}
	}
}
