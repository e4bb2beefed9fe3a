using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace QuickBuilder.QS
{
	/// <summary>
	/// Parser callback that collects syntax and semantic errors and rewrites their messages into
	/// readable text before storing them.
	/// </summary>
	public class QMQCParse : ParserCallBack
	{
		public IParser parser;
		public List<ParseError> errors;
		public List<QMQCStatement> stmts;
		public QS4Document doc;

		public static ArrayList InterKWs;
		public static Hashtable InterKWMapping;

		// private function to initialize this object.
		static QMQCParse()
		{
			string[] arrList = { "Label" };
			string[] a2 = { "Primary->Variable or Constant" };

			InterKWs = new ArrayList();
			InterKWMapping = new Hashtable();

			InterKWs.AddRange( arrList );
			// An entry of the form "key->text" adds key to InterKWs and maps it to text. Entries
			// without "->" are ignored.
			foreach( string s in a2 )
			{
				int nPos = s.IndexOf( "->" );
				if( nPos >= 0 )
				{
					InterKWs.Add( s.Substring( 0, nPos ) );
					InterKWMapping[ s.Substring( 0, nPos ) ] = s.Substring( nPos + 2 );
				}
			}
			// Must stay sorted: Interpret looks keywords up with BinarySearch, which needs ordinal
			// order.
			InterKWs.Sort();
		}

		/// <summary>
		/// Errors are gathered through the callbacks during parser.Parse, so the errors list is
		/// filled before stmts and doc are set.
		/// </summary>
		public static QMQCParse Parse( Stream stream, QS4Document doc, string nonTerminal )
		{
			// parse it.
			QMQCParse p     = new QMQCParse();
			p.parser        = doc.NewQMQCParser( stream, p );
			p.parser.Parse( nonTerminal );
			p.stmts         = p.parser.Statements;
			p.doc           = doc;
			return p;
		}

		public QMQCParse()
		{
			errors          = new List<ParseError>();
		}

		public void ProcessInst( string type, SData stmt )
		{
			// Nothing here.
		}

		public void ProcessVar( string cmref, string vref, int pos )
		{
		}
		public void SyntaxError(ParseError p)
		{
			AddError(p);
		}
		public void SemanticError(ParseError p)
		{
			AddError(p);
		}
		public void Error(ParseError p)
		{
			AddError(p);
		}
		public void Error( string message )
		{
		}

		private void AddError(ParseError p)
		{
			// The message is rewritten before it is stored, so callers only ever see the readable
			// form.
			Interpret(ref p);
			errors.Add(p);
		}

		private void Interpret(ref ParseError p)
		{
			// Check to see if the stack trace says we're in an autoparser procedure.
			// This method reduces reflection usage over other methods.
			string stackTrace = System.Environment.StackTrace;
			// One frame per line (Mono ends lines with '\n' only). The QC parser's frames name
			// the QM parser, whose methods it inherits.
			string[] stackArr = stackTrace.Split('\n');
			foreach( string s in stackArr )
			{
				int nRightPos = System.Math.Max( s.IndexOf( "QS.QM.Parser." ), s.IndexOf( "QS.QC.Parser." ) );
				if( nRightPos >= 0 )
				{
					// Skips past the 13-character marker to reach the procedure name, which ends
					// at the first '(' (after a space on Mono).
					nRightPos += 13;
					int nLeftPos = s.IndexOf( "(" );
					if( nLeftPos >= 0 && nRightPos <= nLeftPos )
					{
						string fn = s.Substring( nRightPos, nLeftPos - nRightPos ).Trim();

						// A grammar procedure found on the current call stack names what was
						// expected, and this takes priority over the message text.
						int nIndex = InterKWs.BinarySearch( fn );
						if( nIndex >= 0 )
						{
							string szType = (string)InterKWs[ nIndex ];
							if( InterKWMapping[ szType ] != null )
								szType = (string)InterKWMapping[ szType ];
							p.message = "Invalid or missing '" + szType + "'";
							p.info = null;
							return;
						}
					}
				}
			}

			// Interpret QC message format if there is a token check.
			int n = p.message.IndexOf( "KW " );
			if( n > 0 )
			{
				// The character just before "KW " is dropped and the "KW" itself is cut. For
				// example, "X KW foo" becomes "'X' foo".
				p.message = "'" + p.message.Substring( 0, n - 1 ) + "'" + p.message.Substring( n + 2 );
				p.info = null;
			}

			// Handle the rest of the errors.
			else if( p.message.StartsWith( "AtSymbol" ) )
			{
				p.message = "\"@\" expected";
			}
			else if( p.message.StartsWith( "PeriodSymbol" ) )
			{
				p.message = "\".\" expected";
			}
			else if( p.message.StartsWith( "EOF " ) )
			{
				p.message = "Unexpected character encoutered";
			}
			else if( p.message.StartsWith( "invalid" ) || p.message.StartsWith( "this symbol not expected" ) )
			{
				// Get the last word.
				int nIndex = p.message.LastIndexOf( " " );
				if( nIndex >= 0 )
				{
					string szSearch   = p.message.Substring( nIndex + 1 );
					int nKWIndex      = InterKWs.BinarySearch( szSearch );
					if( nKWIndex >= 0 )
					{
						string szType = (string)InterKWs[ nKWIndex ];
						if( InterKWMapping[ szType ] != null )
							szType = (string)InterKWMapping[ szType ];
						p.message     = "Invalid '" + szType + "'";
						p.info        = null;
					}
				}
			}
		}
	}
}
