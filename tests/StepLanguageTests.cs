/*
 * Parses text with QS4Document, as step code read through QS4ParseResults or as motion and control
 * scripts read through QMQCParseResults, and checks the statement ids, operands, nesting, error
 * positions, labels and op words that the parsers produce. Each helper builds a new document and
 * calls Parse before reading its results.
 */
using System;
using System.Linq;
using QuickBuilder.QS;
using Xunit;

namespace Tests
{
	public class StepLanguageTests
	{
		/// <summary>
		/// Parses step code as SFCBase.ParseInternal does.
		/// </summary>
		static QS4Parse Step(string text)
		{
			QS4Document doc = new QS4Document("step", text, null);
			doc.Parse();
			return doc.QS4ParseResults;
		}

		static QMQCParse Script(string kind, string text)
		{
			QS4Document doc = new QS4Document(kind, text, null);
			doc.Parse();
			return doc.QMQCParseResults;
		}

		/// <summary>
		/// Requires a parse with no errors and exactly one statement, and returns that statement's
		/// data.
		/// </summary>
		static SData Only(string text)
		{
			QS4Parse p = Step(text);
			Assert.Empty(p.errors);
			return Assert.Single(p.stmts.statements).data;
		}

		[Fact]
		public void StatementFamiliesGiveTheTranslatorsIdsAndOperands()
		{
			SData assign = Only("x = 3 + y;");
			Assert.Equal(Q4.SFC4_ASSIGN, assign.id);
			// Operands are kept as source text: target first, then the expression.
			Assert.Equal(new object[] { "x", "3 + y" }, assign.sd.Take(2).ToArray());
			Assert.Equal(Q4.SFC4_GOTO, Only("goto fill;").id);
			Assert.Equal("fill", Only("goto fill;").sd[0]);
			Assert.Equal(new object[] { "(a > 1)", "b" }, Only("when (a > 1) goto b;").sd.Take(2).ToArray());
			Assert.Equal(Q4.SFC4_DELAY, Only("delay 500 ms;").id);
			Assert.Equal(Q4.SFC4_CALL, Only("call pump();").id);
			Assert.Equal(Q4.SFC4_DONE, Only("done;").id);
		}

		[Fact]
		public void NestedStatementsHangUnderTheirOwner()
		{
			QS4Parse p = Step("if (level > 10) then x = 1; else x = 2;\nwhile (x < 5) repeat x += 1;");
			Assert.Empty(p.errors);
			QS4Statement ifElse = p.stmts.statements[0];
			Assert.Equal(Q4.SFC4_IF_THEN_ELSE, ifElse.data.id);
			Assert.Equal("(level > 10)", ifElse.data.sd[0]);
			Assert.Equal(new[] { "1", "2" }, ifElse.statements.Select(s => (string)s.data.sd[1]));
			QS4Statement loop = p.stmts.statements[1];
			Assert.Equal(Q4.SFC4_REPEAT_UNTIL, loop.data.id);
			Assert.Equal(2, loop.line);
			Assert.Equal(Q4.SFC4_ADD_ASSIGN, Assert.Single(loop.statements).data.id);
		}

		[Fact]
		public void SyntaxErrorIsReportedWhereItIs()
		{
			// With CRLF read as LF the text is "x = 1;\ny = ;", where the missing operand's
			// semicolon is at offset 11 (x0, =2, ;5, LF6, y7, =9, ;11).
			ParseError e = Assert.Single(Step("x = 1;\r\ny = ;").errors);
			// offsets are on the document's text, whose line ends are LF
			Assert.Equal(11, e.pos);
			Assert.Equal("Invalid 'Variable, Constant or Function'", e.message);
		}

		[Fact]
		public void MotionAndControlScriptsGiveOpWordsAndLabels()
		{
			foreach (string kind in new[] { "motion", "control" })
			{
				QMQCParse p = Script(kind, "[top]\nsetout 3;\ndelay 10 ms;\ngoto top;");
				Assert.Empty(p.errors);
				// The label top maps to 0, the start of the script.
				Assert.Equal(0, p.parser.Labels["top"]);
				ushort[] words = p.stmts.SelectMany(s => s.ilist.ilist).SelectMany(m => m.bop).ToArray();
				Assert.NotEmpty(words);
				// Each op word is two bytes, so the statements' sizes add up to twice the word
				// count.
				Assert.Equal(words.Length * 2, p.stmts.Sum(s => s.SizeInBytes));
			}
			Assert.Contains(Script("motion", "goto nowhere;").errors, e => e.message == "Missing label: nowhere");
		}
	}
}
