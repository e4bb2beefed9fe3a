// Stand-in for the build toolchain the translator runs (host programs that can't be had here): the
// ARM tools of the "QuickBuilder Support" package (arm-elf-gcc, arm-elf-ld, arm-elf-objcopy, specmem)
// and Visual Studio's cl and link for PC realtime targets. One program; it acts as the tool it is
// copied as. It checks no C semantics and makes no machine code:
// - gcc/cl check that the brackets of each C file balance (errors as "file:line: error: ...") and
//   write an object file: one line "T|D|C name size" for each function, initialised and
//   uninitialised variable defined at file level, size in bytes of its text; an initialised one
//   ends with " = " and its initialiser on one line, the names #defined in the file replaced;
// - ld reads the objects (*.o in its folder), the first ORIGIN of the linker script (-T), refuses a
//   name defined twice, lays text and data out from ORIGIN as .reset and the rest as .common, and
//   writes the map (-Map) and the image (-o): one line "0xaddress name size[ = initialiser]" a symbol;
// - objcopy writes the image as Motorola S-records (-O srec, S3 lines from the image's first
//   address) or as a little-endian ELF file (an ELF header and the image);
// - specmem reads the S-records, checks their sums and writes the .cex file: "CEX1", the load
//   address and length (big-endian), then the data with the bytes of each 32-bit word swapped;
// - link writes the .rsl (/OUT:) from the objects it is given: "RSL1" and their lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Toolchain
{
	public class Toolchain
	{
		public static int Main(string[] args)
		{
			string tool = Path.GetFileNameWithoutExtension(typeof(Toolchain).Assembly.Location).ToLowerInvariant();
			args = args.Select(a => a.Replace('\\', '/')).ToArray();
			try
			{
				switch (tool)
				{
					case "arm-elf-gcc": return compile(args, ".o", "-c");
					case "cl": return compile(args, ".obj", "/Fo");
					case "arm-elf-ld": return linkImage(args);
					case "arm-elf-objcopy": return objcopy(args);
					case "specmem": return specmem(args);
					case "link": return linkLibrary(args);
				}
				Console.Error.WriteLine(tool + ": not a tool of this toolchain");
				return 2;
			}
			catch (IOException e)
			{
				Console.Error.WriteLine(tool + ": " + e.Message);
				return 1;
			}
		}

		// gcc: -c file.c, object into the working folder; cl: sources *.c, objects into /Fo folder
		static int compile(string[] args, string extension, string outputOption)
		{
			string outDir = "";
			foreach (string a in args)
				if (outputOption == "/Fo" && a.StartsWith("/Fo")) outDir = a.Substring(3).Split('"')[0];	// a folder's closing \" reads as a quote here
			int errors = 0;
			foreach (string source in args.Where(a => a.EndsWith(".c")))
			{
				if (!File.Exists(source))
				{
					Console.Error.WriteLine(Path.GetFileName(source) + ":0: fatal error: cannot open source file: " + source);
					errors++;
					continue;
				}
				List<string> symbols = new List<string>();
				string error = scan(File.ReadAllText(source), symbols);
				if (error != null)
				{
					Console.Error.WriteLine(Path.GetFileName(source) + ":" + error);
					errors++;
					continue;
				}
				File.WriteAllLines(Path.Combine(outDir, Path.GetFileNameWithoutExtension(source) + extension),
					new[] { "; object of " + Path.GetFileName(source) }.Concat(symbols));
			}
			return errors == 0 ? 0 : 1;
		}

		/// <summary>
		/// Blanks comments, strings and preprocessor lines, checks the brackets and lists the
		/// definitions at file level. Returns "line: error: ..." or null.
		/// </summary>
		static string scan(string text, List<string> symbols)
		{
			StringBuilder clean = new StringBuilder(text), bare = new StringBuilder(text);
			Dictionary<string, string> defines = new Dictionary<string, string>();
			for (int i = 0; i < clean.Length; i++)
			{
				char c = clean[i];
				int end = -1;
				if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
				{
					end = text.IndexOf("*/", i + 2) + 1;
					if (end <= 0) return line(text, i) + ": error: unterminated comment";
				}
				else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/' || c == '#' && firstOnLine(text, i))
				{
					end = i;
					while (end < text.Length && text[end] != '\n') end += text[end] == '\\' ? 2 : 1;
					end--;
					Match d = Regex.Match(text.Substring(i, end - i + 1), @"^#\s*define\s+(\w+)[ \t]+(.*?)\s*$");
					if (d.Success) defines[d.Groups[1].Value] = d.Groups[2].Value;
				}
				else if (c == '"' || c == '\'')
				{
					end = i + 1;
					while (end < text.Length && text[end] != c && text[end] != '\n') end += text[end] == '\\' ? 2 : 1;
					if (end >= text.Length || text[end] != c) return line(text, i) + ": error: missing terminating " + c + " character";
				}
				if (end < i) continue;
				for (int j = i; j <= end; j++)
					if (clean[j] != '\n') clean[j] = c == '"' || c == '\'' ? ' ' : bare[j] = ' ';
				i = end;
			}
			string code = clean.ToString();
			text = bare.ToString();
			Stack<int> open = new Stack<int>();
			int statement = 0, body = -1;
			string name = null;
			for (int i = 0; i < code.Length; i++)
			{
				char c = code[i];
				if ("({[".IndexOf(c) >= 0)
				{
					if (c == '{' && open.Count == 0)
					{
						Match f = Regex.Match(code.Substring(statement, i - statement), @"(\w+)\s*\([^()]*\)\s*$");
						name = f.Success ? f.Groups[1].Value : null;
						body = i;
					}
					open.Push(i);
				}
				else if (")}]".IndexOf(c) >= 0)
				{
					if (open.Count == 0 || "({[".IndexOf(code[open.Peek()]) != ")}]".IndexOf(c))
						return line(text, i) + ": error: expected " + (open.Count == 0 ? "declaration" : "'" + ")}]"["({[".IndexOf(code[open.Peek()])] + "'") + " before '" + c + "'";
					open.Pop();
					if (c == '}' && open.Count == 0 && name != null)
					{
						symbols.Add("T " + name + " " + (i - body + 1));
						statement = i + 1;
						name = null;
					}
				}
				else if (c == ';' && open.Count == 0)
				{
					define(code.Substring(statement, i - statement), text.Substring(statement, i - statement), defines, symbols);
					statement = i + 1;
				}
			}
			if (open.Count > 0) return line(text, open.Peek()) + ": error: expected '" + ")}]"["({[".IndexOf(code[open.Peek()])] + "' at end of input";
			return null;
		}

		// a variable defined at file level: "int a[] = { 1, 2 }" is data, "TASK t" common
		static void define(string statement, string source, Dictionary<string, string> defines, List<string> symbols)
		{
			string s = Regex.Replace(statement, @"\s+", " ").Trim();
			if (s.Length == 0 || s.StartsWith("typedef") || s.StartsWith("extern") || Regex.IsMatch(s, @"^(struct|union|enum) \w+ ?\{.*\}$")) return;
			int equals = s.IndexOf('=');
			string declarator = equals < 0 ? s : s.Substring(0, equals);
			if (declarator.Contains("(") && !declarator.Contains("(*")) return;
			Match m = Regex.Match(declarator, @"(\w+)\s*(\[[^\]]*\]\s*)*\)?\s*$");
			if (!m.Success) return;
			if (equals < 0)
				symbols.Add("C " + m.Groups[1].Value + " 4");
			else
				symbols.Add("D " + m.Groups[1].Value + " " + (s.Length - equals) + " = " + Regex.Replace(Regex.Replace(source.Substring(statement.IndexOf('=') + 1), @"\s+", " ").Trim(),
					@"\b\w+\b", w => defines.ContainsKey(w.Value) ? defines[w.Value] : w.Value));
		}

		static bool firstOnLine(string text, int index)
		{
			while (index > 0 && (text[index - 1] == ' ' || text[index - 1] == '\t')) index--;
			return index == 0 || text[index - 1] == '\n';
		}

		static int line(string text, int index)
		{
			return text.Substring(0, index).Count(c => c == '\n') + 1;
		}

		static string value(string[] args, string option)
		{
			string a = args.FirstOrDefault(x => x.StartsWith(option));
			return a == null ? null : a.Substring(option.Length).Trim('"');
		}

		// ld -o image *.o -Tscript -Map=map ...
		static int linkImage(string[] args)
		{
			string output = args[Array.IndexOf(args, "-o") + 1];
			List<string> objects = new List<string>();
			foreach (string a in args.Where(a => a.EndsWith(".o")))
				objects.AddRange(a.Contains("*") ? Directory.GetFiles(".", a).OrderBy(f => f).ToArray() : new[] { a });
			if (objects.Count == 0)
			{
				Console.Error.WriteLine("arm-elf-ld: no input files");
				return 1;
			}
			Match origin = Regex.Match(File.ReadAllText(value(args, "-T")), @"ORIGIN\s*=\s*0x([0-9A-Fa-f]+)");
			long address = Convert.ToInt64(origin.Groups[1].Value, 16), start = address;
			Dictionary<string, string> defined = new Dictionary<string, string>();
			List<string> image = new List<string>(), map = new List<string>(), common = new List<string>();
			foreach (string o in objects)
			{
				string[] lines = File.ReadAllLines(o).Where(l => !l.StartsWith(";")).ToArray();
				foreach (string l in lines)
				{
					string[] f = l.Split(new[] { ' ' }, 4);
					if (defined.ContainsKey(f[1]) && f[0] != "C")
					{
						Console.Error.WriteLine(Path.GetFileNameWithoutExtension(o) + ".c: multiple definition of `" + f[1] + "' (first defined in " + defined[f[1]] + ")");
						return 1;
					}
					defined[f[1]] = Path.GetFileName(o);
					if (f[0] == "C")
					{
						common.Add(l);
						continue;
					}
					map.Add(string.Format("                0x{0:x8}                {1}", address, f[1]));
					image.Add(string.Format("0x{0:x8} {1} {2}", address, f[1], f.Length > 3 ? f[2] + " " + f[3] : f[2]));
					address += (long.Parse(f[2]) + 3) / 4 * 4;
				}
			}
			map.Insert(0, string.Format(".reset          0x{0:x8} 0x{1:x}", start, address - start));
			long commonStart = address;
			map.Add(".common         0x" + commonStart.ToString("x8") + " 0x" + common.Sum(l => (long.Parse(l.Split(' ')[2]) + 3) / 4 * 4).ToString("x"));
			foreach (string l in common)
			{
				string[] f = l.Split(' ');
				image.Add(string.Format("0x{0:x8} {1} {2}", address, f[1], f[2]));
				address += (long.Parse(f[2]) + 3) / 4 * 4;
			}
			map.Insert(0, "Linker script and memory map\n");
			File.WriteAllLines(value(args, "-Map="), map);
			File.WriteAllLines(output, image);
			return 0;
		}

		// objcopy [-R section] [-S] -O srec|elf32-little in out
		static int objcopy(string[] args)
		{
			string format = args[Array.IndexOf(args, "-O") + 1];
			string[] files = args.Where((a, i) => !a.StartsWith("-") && (i == 0 || args[i - 1] != "-R" && args[i - 1] != "-O")).ToArray();
			byte[] data = File.ReadAllBytes(files[0]);
			long address = Convert.ToInt64(Encoding.ASCII.GetString(data, 2, 8), 16);
			if (format == "elf32-little")
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(files[1])))
				{
					w.Write(new byte[] { 0x7f, (byte)'E', (byte)'L', (byte)'F', 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
					w.Write((short)2); w.Write((short)40); w.Write(1); w.Write((int)address);
					w.Write(data);
				}
				return 0;
			}
			List<string> records = new List<string> { record("S0", 0, 2, Encoding.ASCII.GetBytes(Path.GetFileName(files[1]))) };
			for (int i = 0; i < data.Length; i += 16)
				records.Add(record("S3", address + i, 4, data.Skip(i).Take(16).ToArray()));
			records.Add(record("S7", address, 4, new byte[0]));
			File.WriteAllLines(files[1], records);
			return 0;
		}

		static string record(string type, long address, int addressBytes, byte[] data)
		{
			List<byte> bytes = new List<byte> { (byte)(addressBytes + data.Length + 1) };
			for (int i = addressBytes - 1; i >= 0; i--) bytes.Add((byte)(address >> (8 * i)));
			bytes.AddRange(data);
			bytes.Add((byte)~bytes.Sum(b => b));
			return type + string.Concat(bytes.Select(b => b.ToString("X2")));
		}

		// specmem in.sr out.cex
		static int specmem(string[] args)
		{
			List<byte> data = new List<byte>();
			long load = -1;
			string[] lines = File.ReadAllLines(args[0]);
			for (int n = 0; n < lines.Length; n++)
			{
				string l = lines[n];
				byte[] bytes = Enumerable.Range(0, (l.Length - 2) / 2).Select(i => Convert.ToByte(l.Substring(2 + i * 2, 2), 16)).ToArray();
				if (!l.StartsWith("S") || bytes.Length != bytes[0] + 1 || (byte)bytes.Sum(b => b) != 0xff)
				{
					Console.Error.WriteLine(args[0] + ":" + (n + 1) + ": bad S-record");
					return 1;
				}
				if (l[1] != '3') continue;
				long address = bytes.Skip(1).Take(4).Aggregate(0L, (a, b) => a << 8 | b);
				if (load < 0) load = address;
				data.AddRange(bytes.Skip(5).Take(bytes.Length - 6));
			}
			while (data.Count % 4 != 0) data.Add(0);
			using (BinaryWriter w = new BinaryWriter(File.Create(args[1])))
			{
				w.Write(Encoding.ASCII.GetBytes("CEX1"));
				foreach (long v in new[] { load, data.Count })
					w.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
				for (int i = 0; i < data.Count; i += 4)
					w.Write(new[] { data[i + 3], data[i + 2], data[i + 1], data[i] });
			}
			return 0;
		}

		// link /OUT:file ... a.obj b.obj
		static int linkLibrary(string[] args)
		{
			List<string> lines = new List<string> { "RSL1" };
			foreach (string o in args.Where(a => a.EndsWith(".obj")))
			{
				if (!File.Exists(o))
				{
					Console.WriteLine("LINK : fatal error LNK1181: cannot open input file '" + o + "'");
					return 1181;
				}
				lines.AddRange(File.ReadAllLines(o));
			}
			File.WriteAllLines(value(args, "/OUT:"), lines);
			return 0;
		}
	}
}
