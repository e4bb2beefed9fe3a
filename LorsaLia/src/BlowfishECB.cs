using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace LorsaLia
{
	/// <summary>
	/// Blowfish in ECB mode (the only mode; the mode argument names it). Keys and texts are taken
	/// as Latin-1 bytes; data is padded with zero bytes to whole 8-byte blocks, so a decoded file
	/// keeps its padding until it is cut to its recorded length.
	/// </summary>
	public class BlowfishECB
	{
		private static Encoding latin1 = Encoding.GetEncoding(28591);

		private static byte[] run(string key, byte[] data, bool encode)
		{
			BlowfishEngine engine = new BlowfishEngine();
			engine.Init(encode, new KeyParameter(latin1.GetBytes(key)));
			byte[] result = new byte[(data.Length + 7) / 8 * 8];
			Array.Copy(data, result, data.Length);
			for (int i = 0; i < result.Length; i += 8) engine.ProcessBlock(result, i, result, i);
			return result;
		}

		public static string encodeStringToHex(string key, string text, string mode)
		{
			StringBuilder hex = new StringBuilder();
			foreach (byte b in run(key, latin1.GetBytes(text), true)) hex.Append(b.ToString("X2"));
			return hex.ToString();
		}

		/// <summary>
		/// Encodes the rest of input into output and closes both.
		/// </summary>
		public static void encodeStream(string key, Stream input, Stream output, string mode)
		{
			using (input)
			using (output)
			{
				MemoryStream data = new MemoryStream();
				input.CopyTo(data);
				byte[] coded = run(key, data.ToArray(), true);
				output.Write(coded, 0, coded.Length);
			}
		}

		/// <summary>
		/// Writes the encoded inFile to outFile; false where outFile exists and overwrite is not set.
		/// </summary>
		public static bool encodeFile(string key, string inFile, string outFile, bool overwrite, string mode)
		{
			if (File.Exists(outFile) && !overwrite) return false;
			File.WriteAllBytes(outFile, run(key, File.ReadAllBytes(inFile), true));
			return true;
		}

		/// <summary>
		/// Replaces a file by its decoding; false where it can't be read, written or is no whole
		/// number of blocks.
		/// </summary>
		public static bool decodeFileInPlace(string key, string file, string mode)
		{
			try
			{
				byte[] data = File.ReadAllBytes(file);
				if (data.Length % 8 != 0) return false;
				File.WriteAllBytes(file, run(key, data, false));
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}
