using System;
using System.IO;

/// <summary>
/// Platform helpers: reading values written by Java's DataOutputStream, and opening a web page.
/// </summary>
public static class Platform {

	/// <summary>
	/// Reads a 4-byte big-endian int (Java readInt).
	/// </summary>
	public static int ReadJavaInt(BinaryReader br) {
		int ch1 = br.ReadByte();
		int ch2 = br.ReadByte();
		int ch3 = br.ReadByte();
		int ch4 = br.ReadByte();
		return (ch1 << 24) | (ch2 << 16) | (ch3 << 8) | ch4;
	}

	/// <summary>
	/// Reads a string in Java's readUTF format: a 2-byte big-endian length, then that many bytes
	/// of modified UTF-8 (1, 2 or 3 bytes per char; the NUL char is 0xC0 0x80). Throws
	/// EndOfStreamException when the data ends early and FormatException on malformed bytes.
	/// </summary>
	public static string ReadJavaString(BinaryReader br) {
		int utflen = (br.ReadByte() << 8) | br.ReadByte();
		byte[] bytearr = br.ReadBytes(utflen);
		if (bytearr.Length < utflen) {
			throw new EndOfStreamException();
		}
		char[] chararr = new char[utflen];
		int count = 0;
		int chararrCount = 0;
		int c, char2, char3;

		while (count < utflen) {
			c = bytearr[count];
			switch (c >> 4) {
			case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7:
				// 0xxxxxxx
				count++;
				chararr[chararrCount++] = (char)c;
				break;
			case 12: case 13:
				// 110x xxxx   10xx xxxx
				count += 2;
				if (count > utflen) {
					throw new FormatException("malformed input: partial character at end");
				}
				char2 = bytearr[count - 1];
				if ((char2 & 0xC0) != 0x80) {
					throw new FormatException("malformed input around byte " + count);
				}
				chararr[chararrCount++] = (char)(((c & 0x1F) << 6) | (char2 & 0x3F));
				break;
			case 14:
				// 1110 xxxx  10xx xxxx  10xx xxxx
				count += 3;
				if (count > utflen) {
					throw new FormatException("malformed input: partial character at end");
				}
				char2 = bytearr[count - 2];
				char3 = bytearr[count - 1];
				if (((char2 & 0xC0) != 0x80) || ((char3 & 0xC0) != 0x80)) {
					throw new FormatException("malformed input around byte " + (count - 1));
				}
				chararr[chararrCount++] = (char)(((c & 0x0F) << 12) | ((char2 & 0x3F) << 6) | (char3 & 0x3F));
				break;
			default:
				// 10xx xxxx,  1111 xxxx
				throw new FormatException("malformed input around byte " + count);
			}
		}
		return new string(chararr, 0, chararrCount);
	}

	/// <summary>
	/// Opens the URL in the device's browser.
	/// </summary>
	public static void LaunchBrowser(string url) {
		UnityEngine.Application.OpenURL(url);
	}
}
