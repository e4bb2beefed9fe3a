/*
 * Wraps a syntax editor token stream so next skips whitespace tokens, stopping at document end;
 * token keeps the latest token read.
 */
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.QS
{
	public class SmartTokenStream
	{
		private readonly TokenStream ts;
		public IToken token;
		public SmartTokenStream(TokenStream ts)
		{
			this.ts=ts;
		}
		public IToken next()
		{
			token=ts.Read();
			while(token.IsWhitespace)
			{
				token=ts.Read();
				if(token.IsDocumentEnd)
					return token;
			}
			return token;
		}
		public int position
		{
			get {return ts.Position;}
			set {ts.Position=value;}
		}
	}
}
