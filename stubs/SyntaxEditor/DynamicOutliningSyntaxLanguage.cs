// Stand-in for ActiproSoftware SyntaxEditor's dynamic language (ActiproSoftware.SyntaxEditor.Addons.Dynamic):
// a lexer of regular-expression token patterns with typed-character triggers, read from XML.
//
// Language XML format (the stand-in's own), read by Document.LoadLanguageFromXml:
//   <language class="QuickBuilder.QS.SBParser, QuickBuilder" arg="...">
//       class: optional, the DynamicOutliningSyntaxLanguage subclass to make (its overrides then
//       run, e.g. on triggers); arg: optional, given to that class's constructor as one string
//     <token key="IdentifierToken" pattern="[A-Za-z_]\w*" />
//       tried in order at each offset; the first that matches one or more characters makes a token
//       with that key (.NET regular expressions; (?i) ignores case)
//     <token key="MultiLineCommentStartToken" pattern="/\*" end="\*/"
//            bodyKey="MultiLineCommentDefaultToken" endKey="MultiLineCommentEndToken" />
//       with end: the text up to the next match of end is one bodyKey token, the match an endKey
//       token (it may be empty, e.g. end="(?=\n)"); without a match the body runs to the end
//     <trigger key="PropertyTrigger" char="." />
//       typing the character calls OnSyntaxEditorTriggerActivated with that trigger
//   </language>
// A character no pattern matches is a DefaultToken; WhitespaceToken and LineTerminatorToken are
// whitespace. A zero-length token at the end of the text is the document end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace ActiproSoftware.SyntaxEditor
{
	/// <summary>
	/// Stop is another name for End.
	/// </summary>
	public enum OutliningNodeAction { None, Start, End, Stop = End }

	public class OutliningNode
	{
		public Document Document;
		public int StartOffset;
		public string CollapsedText;
	}

	public class Trigger
	{
		public string Key;
	}

	public class TriggerEventArgs : EventArgs
	{
		public Trigger Trigger;

		public TriggerEventArgs(Trigger trigger)
		{
			Trigger = trigger;
		}
	}
}

namespace ActiproSoftware.SyntaxEditor.Addons.Dynamic
{
	/// <summary>
	/// The editor shows no outlining, so it never calls GetTokenOutliningAction or
	/// SetOutliningNodeCollapsedText.
	/// </summary>
	public class DynamicOutliningSyntaxLanguage
	{
		private List<string[]> keys = new List<string[]>();
		private List<Regex> patterns = new List<Regex>();
		private List<Regex> ends = new List<Regex>();
		internal Dictionary<char, Trigger> triggers = new Dictionary<char, Trigger>();

		internal static DynamicOutliningSyntaxLanguage Load(Stream stream)
		{
			XmlDocument x = new XmlDocument();
			x.Load(stream);
			XmlElement root = x.DocumentElement;
			DynamicOutliningSyntaxLanguage l = new DynamicOutliningSyntaxLanguage();
			if (root.HasAttribute("class"))
				l = (DynamicOutliningSyntaxLanguage)Activator.CreateInstance(Type.GetType(root.GetAttribute("class"), true), root.HasAttribute("arg") ? new object[] { root.GetAttribute("arg") } : new object[0]);
			foreach (XmlElement e in root.SelectNodes("token"))
			{
				l.keys.Add(new string[] { e.GetAttribute("key"), e.GetAttribute("bodyKey"), e.GetAttribute("endKey") });
				l.patterns.Add(new Regex(@"\G(?:" + e.GetAttribute("pattern") + ")"));
				l.ends.Add(e.HasAttribute("end") ? new Regex(e.GetAttribute("end")) : null);
			}
			foreach (XmlElement e in root.SelectNodes("trigger"))
			{
				Trigger t = new Trigger();
				t.Key = e.GetAttribute("key");
				l.triggers[e.GetAttribute("char")[0]] = t;
			}
			return l;
		}

		internal TokenCollection Lex(string text)
		{
			TokenCollection tokens = new TokenCollection();
			int i = 0;
			while (i < text.Length)
			{
				int r = 0;
				Match m = null;
				while (r < patterns.Count && !((m = patterns[r].Match(text, i)).Success && m.Length > 0))
					r++;
				if (r == patterns.Count)
				{
					tokens.Add(new Token("DefaultToken", i++, 1, false));
					continue;
				}
				tokens.Add(new Token(keys[r][0], i, m.Length, false));
				i += m.Length;
				if (ends[r] == null)
					continue;
				Match e = ends[r].Match(text, i);
				int body = (e.Success ? e.Index : text.Length) - i;
				if (body > 0)
					tokens.Add(new Token(keys[r][1], i, body, false));
				i += body;
				if (e.Success)
				{
					tokens.Add(new Token(keys[r][2], i, e.Length, false));
					i += e.Length;
				}
			}
			tokens.Add(new Token("DocumentEndToken", text.Length, 0, true));
			return tokens;
		}

		public virtual void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
		{
		}

		public virtual void SetOutliningNodeCollapsedText(OutliningNode node)
		{
		}

		protected internal virtual void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
		{
		}
	}
}
