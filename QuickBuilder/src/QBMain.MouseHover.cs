/*
 * Builds the hover tooltip for the code editor, optionally showing a live value read from a
 * connected controller. On a hover with no open connection and a controller resource set, it
 * connects, checks the controller's symbol count and reloads the cached controller symbols if the
 * count differs or the project is unverified. It then rebuilds the hovered expression from the
 * editor's token stream, scanning forward and then backward from the hovered token. The expression
 * is split into base name, member name and index strings and passed to getMouseHoverInfo. When
 * debugging is enabled, the value read through debugConnection is prepended to that description.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Web;
using System.Xml.Serialization;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.QS;
using QuickBuilder.ProjectResources;

using Xceed.FileSystem;

namespace QuickBuilder
{
	public partial class QBMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// obj is the editor that raised the event; the tooltip is returned by setting
		/// e.ToolTipText, and leaving it unset shows nothing.
		/// </summary>
		private void EditorViewMouseHover(ref object obj, ref ActiproSoftware.SyntaxEditor.EditorViewMouseEventArgs e)
		{
			// inArray is set when an opening bracket is met in either scan and onlyArray when a
			// closing bracket is met; together they choose which lookup branch runs further down.
			bool inArray = false;
			bool onlyArray = false;
			string baseName = "";
			string memberName = "";
			string resultText;
			string mouseHoverArrayLookupString = "";
			string mouseHoverArrayMemberString = "";

			// A connection is only attempted while none is open, so the symbol reload below runs
			// on a hover that opens a connection; each failure path sets debugConnection back to
			// null so a later hover retries.
			if (debugConnection == null)
			{
				if (onlineControllerResource != null)
				{
					// Update symbols
					debugVar = 1;
					debugVar = 2;
					debugConnection = LorriRio.BinaryConnection.getConnection(onlineControllerResource.Address);
					debugVar = 3;
					if (debugConnection != null)
					{
						try
						{
							debugVar = 4;
							int count = debugConnection.getSymbolTableCount();
							debugVar = 5;
							// A negative count is treated as a failed connection: it is shut down
							// and dropped, and debuggerEnabled is not changed.
							if (count < 0)
							{
								debugConnection.handleShutdown();
								debugConnection = null;
							}
							else
							{
								debuggerEnabled = true;
								hoverVars = count;
								// Cached symbols are reused only when the counts match and the
								// project is verified; otherwise every symbol is fetched again,
								// one call per index.
								if ((count != this.controllerSymbols.Count) || (!this.projectVerified))
								{
									if (count != this.controllerSymbols.Count)
										QBMain.Info("INFO:  Local symbols and controller symbol count do not match, loading symbols from controller.");
									else
										QBMain.Info("INFO:  CRC of local project and remote controller do not match, loading symbols from controller.");
									this.controllerSymbols.Clear();
									MainForm.setStatusMessage("Loading Symbols...");
									// Pumps messages so the status text can paint before the loop,
									// which makes one getSymbol call per symbol.
									Application.DoEvents();

									int i;
									for (i = 0; i < count; i++)
									{
										LorriRio.Symbol s = debugConnection.getSymbol(i);
										// A null symbol is taken as a lost connection: the partial
										// list is cleared so the next hover starts a full reload
										// from scratch.
										if (s == null)
										{
											debugConnection.handleShutdown();
											debugConnection = null;
											this.controllerSymbols.Clear();
											debuggerEnabled = false;
											QBMain.Info("INFO:  Controller disconnected during symbol upload, aborted, hover over variable to try again.");
											break;
										}
										else 
											this.controllerSymbols.Add(s);
									}
									MainForm.setStatusMessage("");
									this.edit_tabControl.ActiveTab.ActiveAppearance.BackColor = Color.Green;
									Application.DoEvents();
									// i holds the index where the loop stopped; with a count of
									// zero it stays 0 and no completion message is shown.
									if (i != 0)
										QBMain.Info("INFO:  Symbol upload complete, ready for debugging.");
									Application.DoEvents();
								}
								else
								{
									if (this.debuggerEnabled)
									{
										this.edit_tabControl.ActiveTab.ActiveAppearance.BackColor = Color.Green;
										Application.DoEvents();
									}
								}
							}
						}
						catch(System.Exception)
						{
							// Any exception while talking to the controller disables debugging and
							// drops the connection and symbols, so the next hover tries again.
							debuggerEnabled = false;
							controllerSymbols.Clear();
							debugConnection = null;
						}
					}
				}
			}

			ActiproSoftware.SyntaxEditor.SyntaxEditor tempEditor;
			bool tempIsMsb;
			// Both editor types are cast to SyntaxEditor and supply isMSB, which is passed to
			// getMouseHoverInfo; any other sender gets no tooltip.
			if (obj is QuickBuilder.QS.EditorQB)
			{
				tempEditor = (ActiproSoftware.SyntaxEditor.SyntaxEditor)obj;
				tempIsMsb = ((QuickBuilder.QS.EditorQB) obj).isMSB;
			}
			else if (obj is QuickBuilder.QS.Editor)
			{
				tempEditor = (ActiproSoftware.SyntaxEditor.SyntaxEditor)obj;
				tempIsMsb = ((QuickBuilder.QS.Editor) obj).isMSB;
			}
			else return;

			// Only a hover over document text can produce a tooltip.
			if (e.HitTestResult.Target == ActiproSoftware.SyntaxEditor.SyntaxEditorHitTestTarget.Text)
			{
				ActiproSoftware.SyntaxEditor.DocumentLine line = e.HitTestResult.DocumentLine;
				try
				{
					if (line.Length != 0)
					{
						int tokenIndex = e.HitTestResult.TokenIndex;
						ActiproSoftware.SyntaxEditor.IToken token = e.HitTestResult.Token;
						if (token == null)
							return;

						string tokenText = tempEditor.Document.GetTokenText(token);

						// An expression can only start from an identifier or punctuation token;
						// hovering any other token kind gives no tooltip.
						if ((token.Key.Equals("IdentifierToken")) || (token.Key.Equals("PunctuationToken")))
						{
							try
							{
								bool exitLoop = false;
								// Forward scan: appends the tokens after the hovered one until a
								// terminator; an exception here is swallowed and the text gathered
								// so far is kept. Example, hovering "tank" in "tank.level[3];":
								// ".", "level", "[", "3" and "]" are appended, and ";" stops it
								// with "tank.level[3]".
								for (int nextToken = tokenIndex+1; !exitLoop; nextToken++)
								{
									token = tempEditor.Document.Tokens[nextToken];
									if (token == null)
										return;

									switch(token.Key)
									{
										// A number is accepted only after an opening bracket; a
										// number met outside brackets cancels the tooltip.
										case "IntegerNumberToken":
										{
											if (inArray)
												tokenText += tempEditor.Document.GetTokenText(token);
											else
												return;

											break;
										}
										case "OpenSquareBraceToken":
										{
											inArray = true;
											tokenText += tempEditor.Document.GetTokenText(token);
											break;
										}
										case "CloseParenthesisToken":
										{
											exitLoop = true;
											break;
										}
										// A closing bracket with no opening one seen means the
										// hover started inside an index, e.g. on "i" in "a[i]";
										// the scan stops and the tooltip describes the index
										// variable itself.
										case "CloseSquareBraceToken":
										{
											onlyArray = true;
											if (inArray)
												tokenText += tempEditor.Document.GetTokenText(token);
											else
												exitLoop = true;
											break;
										}
										case "IdentifierToken":
										{
											tokenText += tempEditor.Document.GetTokenText(token);
											break;
										}
										// A dot continues the member path, ";" or "," ends it, and
										// any other punctuation cancels the tooltip.
										case "PunctuationToken":
										{
											resultText = tempEditor.Document.GetTokenText(token);
											if (resultText.Equals("."))
												tokenText += resultText;
											else if (resultText.Equals(";"))
												exitLoop = true;
											else if (resultText.Equals(","))
												exitLoop = true;
											else
												return;
											break;
										}
										// Brackets can also arrive under the DefaultToken key and
										// are handled like the square-brace cases above; any other
										// default text cancels the tooltip.
										case "DefaultToken":
										{
											resultText = tempEditor.Document.GetTokenText(token);
											if (resultText.Equals("["))
											{
												inArray = true;
												tokenText += tempEditor.Document.GetTokenText(token);
											}
											else if (resultText.Equals("]"))
											{
												onlyArray = true;
												if (inArray)
													tokenText += tempEditor.Document.GetTokenText(token);
												else
													exitLoop = true;
											}
											else
												return;
											break;
										}
										// A line end, keyword, whitespace or any unlisted token
										// key ends the expression and keeps what was gathered.
										case "LineTerminatorToken":
										{
											exitLoop = true;
											break;
										}
										case "ReservedWordToken":
										{
											exitLoop = true;
											break;
										}
										case "WhitespaceToken":
										{
											exitLoop = true;
											break;
										}
										default:
										{
											exitLoop = true;
											break;
										}
									}
								}
							}
							catch(System.Exception)
							{
							}

							try
							{
								bool exitLoop = false;
								// Backward scan: prepends the tokens before the hovered one,
								// stopping at the first document token.
								for (int nextToken = tokenIndex-1; ((nextToken >= 0) && (!exitLoop)); nextToken--)
								{
									token = tempEditor.Document.Tokens[nextToken];
									if (token == null)
										return;

									switch(token.Key)
									{
										// A number before the hovered token is kept only once a
										// closing bracket has been met.
										case "IntegerNumberToken":
										{
											if (onlyArray)
												tokenText = tempEditor.Document.GetTokenText(token) + tokenText;
											else
												return;
											break;
										}
										case "OpenParenthesisToken":
										{
											exitLoop = true;
											break;
										}
										// An opening bracket belongs to the expression unless the
										// hover started inside the index, in which case it marks
										// where the index begins and the scan stops.
										case "OpenSquareBraceToken":
										{
											inArray = true;
											if (!onlyArray)
												tokenText = tempEditor.Document.GetTokenText(token) + tokenText;
											else
												exitLoop = true;
											break;
										}
										case "CloseSquareBraceToken":
										{
											onlyArray = true;
											tokenText = tempEditor.Document.GetTokenText(token) + tokenText;
											break;
										}
										case "IdentifierToken":
										{
											tokenText = tempEditor.Document.GetTokenText(token) + tokenText;
											break;
										}
										case "PunctuationToken":
										{
											resultText = tempEditor.Document.GetTokenText(token);
											if (resultText.Equals("."))
												tokenText = resultText + tokenText;
											else
												return;
											break;
										}
										// Unlike the forward scan, reaching a line end or keyword
										// before the hovered token cancels the tooltip.
										case "LineTerminatorToken":
										{
											return;
										}
										case "ReservedWordToken":
										{
											return;
										}
										// Whitespace ends the scan, but when the word before it is
										// "goto" the hovered name is a jump target and no tooltip
										// is shown.
										case "WhitespaceToken":
										{
											if (nextToken != 0)
											{
												token = tempEditor.Document.Tokens[nextToken-1];
												if (token != null)
												{
													if (token.Key.Equals("ReservedWordToken"))
													{
														resultText = tempEditor.Document.GetTokenText(token);
														if (resultText.Equals("goto"))
															return;
													}
												}
											}
											exitLoop = true;
											break;
										}
										// Default text is prepended here without the checks the
										// forward scan applies.
										case "DefaultToken":
										{
											resultText = tempEditor.Document.GetTokenText(token);
											tokenText = resultText + tokenText;
											break;
										}
										default:
										{
											exitLoop = true;
											break;
										}
									}
								}
							}
							catch(System.Exception)
							{
							}


							// The text is split at its last dot: "tank.level[3]" gives baseName
							// "tank" and memberName "level[3]"; a dot at the very start or end
							// returns with no tooltip.
							if (tokenText.Length > 0)
							{
								int nextPos = tokenText.LastIndexOf('.');
								if (nextPos >= 0)
								{
									if ((nextPos == 0) || (nextPos == tokenText.Length-1))	// Bad format
										return;

									baseName = tokenText.Substring(0, nextPos);
									memberName = tokenText.Substring(nextPos+1);
								}
								else
									memberName = tokenText;

								// These start at -1 or 0 and are filled by reference in
								// getMouseHoverInfo; values left negative mark a symbol that was
								// not found.
								int symbolTableIndex = -1;
								int symbolTableAddress = -1;
								int symbolTableSize = 0;
								int symbolTableArraySize = 0;
								mouseHoverArrayMemberString = "";
								mouseHoverArrayLookupString = "";
								if (inArray)
								{
									// An opening bracket with no closing bracket gives no tooltip,
									// since only this inner branch performs a lookup.
									if (onlyArray)
									{
										// Format looks like "xxx[...]" find xxx.
										nextPos = memberName.IndexOf('[');
										// Needs a name before "[": "level[3]" gives memberName
										// "level" and mouseHoverArrayMemberString "3". When the
										// hover started inside the index there is no "[" and both
										// index strings stay empty.
										if (nextPos > 0)
										{
											mouseHoverArrayLookupString = memberName;
											memberName = memberName.Substring(0, nextPos);
											mouseHoverArrayLookupString = mouseHoverArrayLookupString.Substring(nextPos+1);
											nextPos = mouseHoverArrayLookupString.IndexOf(']');
											mouseHoverArrayMemberString = mouseHoverArrayLookupString.Substring(0, nextPos);
											// A second bracket pair fills the lookup string: for
											// "level[3][4]" the remainder "3][4]" yields "4";
											// otherwise it is empty.
											nextPos = mouseHoverArrayLookupString.IndexOf('[');
											if (nextPos >= 0)
											{
												mouseHoverArrayLookupString = mouseHoverArrayLookupString.Substring(nextPos+1);
												int nextPos2 = mouseHoverArrayLookupString.IndexOf(']');
												if (nextPos2 >= 0)
													mouseHoverArrayLookupString = mouseHoverArrayLookupString.Substring(0, nextPos2);
												else
													mouseHoverArrayLookupString = "";
											}
											else
												mouseHoverArrayLookupString = "";
										}


										// rc is passed by reference so getMouseHoverInfo may
										// replace it with the matching resource; its type then
										// picks the value format.
										ResourceObjectNode rc = new ResourceObjectNode();
										resultText = getMouseHoverInfo(baseName, memberName, ref symbolTableIndex, ref symbolTableSize, ref symbolTableAddress, ref symbolTableArraySize, mouseHoverArrayMemberString, mouseHoverArrayLookupString, tempIsMsb, ref rc);
										// A null description means the name is not known, and no
										// tooltip is set.
										if (resultText != null)
										{
											if (debuggerEnabled)
											{
												// A negative index, or a negative address with any
												// index other than 36820, is shown as "{?}" without
												// querying the controller.
												if ((symbolTableIndex < 0) || ((symbolTableAddress < 0) && (symbolTableIndex != 36820)))	// Symbols don't exist anymore
													resultText = "{?} - "+resultText;
												else
												{
													// A null read is reported as a local variable for
													// indexes 36001 to 36100, and as offline for any
													// other index.
													object result = debugConnection.get1vWithError(symbolTableIndex, symbolTableSize, symbolTableAddress, symbolTableArraySize);
													if (result == null)
													{
														if ((symbolTableIndex >= 36001) && (symbolTableIndex <= 36100))
															resultText = "{local variable} - "+resultText;
														else
															resultText = "{offline/not exist} - "+resultText;
													}
													else
													{
														// For analog resources the raw value is converted to
														// double (0 if that throws), scaled by the resource
														// and shown as "{scaled: <value> <units>, raw:
														// <raw>} - " before the description.
														if (rc is AnalogInput)
														{
															// The raw text is HTML-encoded before it is placed
															// in the tooltip.
															string outputResult = HttpUtility.HtmlEncode(result.ToString());
															double dValue;
															try
															{
																dValue = Convert.ToDouble(result);
															}
															catch(System.Exception)
															{
																dValue = 0;
															}
															dValue = ((rc as AnalogInput).ScaleValue(dValue));
															resultText = "{scaled: "+dValue+" "+(rc as AnalogInput).Units+", raw: "+outputResult+"} - "+resultText;
														}
														else if (rc is AnalogOutput)
														{
															string outputResult = HttpUtility.HtmlEncode(result.ToString());
															double dValue;
															try
															{
																dValue = Convert.ToDouble(result);
															}
															catch(System.Exception)
															{
																dValue = 0;
															}
															dValue = ((rc as AnalogOutput).ScaleValue(dValue));
															resultText = "{scaled: "+dValue+" "+(rc as AnalogOutput).Units+", raw: "+outputResult+"} - "+resultText;
														}
														else
														{
															string outputResult = HttpUtility.HtmlEncode(result.ToString());
															resultText = "{"+outputResult+"} - "+resultText;
														}
													}
												}
											}
											// Without debugging enabled the tooltip holds only the
											// description from getMouseHoverInfo.
											e.ToolTipText = resultText;
										}
									}
								}
								else	// Not an array
								{
									// A closing bracket met with no opening bracket seen in either
									// scan gives no tooltip.
									if (onlyArray)
										return;

									// A plain name or dotted path goes through the same lookup and
									// value formatting as the array branch, with both index
									// strings empty.
									ResourceObjectNode rc = new ResourceObjectNode();
									resultText = getMouseHoverInfo(baseName, memberName, ref symbolTableIndex, ref symbolTableSize, ref symbolTableAddress, ref symbolTableArraySize, mouseHoverArrayMemberString, mouseHoverArrayLookupString, tempIsMsb, ref rc);
									if (resultText != null)
									{
										if (debuggerEnabled)
										{
											if ((symbolTableIndex < 0) || ((symbolTableAddress < 0) && (symbolTableIndex != 36820)))	// Symbols don't exist anymore
												resultText = "{?} - "+resultText;
											else
											{
												object result = debugConnection.get1vWithError(symbolTableIndex, symbolTableSize, symbolTableAddress, symbolTableArraySize);
												if (result == null)
												{
													if ((symbolTableIndex >= 36001) && (symbolTableIndex <= 36100))
														resultText = "{local variable} - "+resultText;
													else
														resultText = "{offline/not exist} - "+resultText;
												}
												else
												{
													if (rc is AnalogInput)
													{
														string outputResult = HttpUtility.HtmlEncode(result.ToString());
														double dValue;
														try
														{
															dValue = Convert.ToDouble(result);
														}
														catch(System.Exception)
														{
															dValue = 0;
														}
														dValue = ((rc as AnalogInput).ScaleValue(dValue));
														resultText = "{scaled: "+dValue+" "+(rc as AnalogInput).Units+", raw: "+outputResult+"} - "+resultText;
													}
													else if (rc is AnalogOutput)
													{
														string outputResult = HttpUtility.HtmlEncode(result.ToString());
														double dValue;
														try
														{
															dValue = Convert.ToDouble(result);
														}
														catch(System.Exception)
														{
															dValue = 0;
														}
														dValue = ((rc as AnalogOutput).ScaleValue(dValue));
														resultText = "{scaled: "+dValue+" "+(rc as AnalogOutput).Units+", raw: "+outputResult+"} - "+resultText;
													}
													else
													{
														string outputResult = HttpUtility.HtmlEncode(result.ToString());
														resultText = "{"+outputResult+"} - "+resultText;
													}
												}
											}
										}
										// Any exception in token handling, lookup or reading is
										// caught by the outer handler, so a hover never raises an
										// error.
										e.ToolTipText = resultText;
									}
								}
							}
						}
					}
				}
				catch(System.Exception)
				{
				}
			}
		}
	}
}
