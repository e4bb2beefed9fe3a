/*
 * Changes or removes a controller's decryption key over telnet as a queued work item. It logs in
 * as admin, sends a "set decryption key" command with the old and new keys, and treats "SUCCESS"
 * in the session log as success. Unless the command is refused, it then queues KMUpdateTelnetInfo
 * so the dialog shows the controller's new state.
 */
#region Using directives

using System;
using CTCThreadLib.Threading;
using QuickBuilder.Util;

#endregion

namespace QuickBuilder.Project
{
	internal class KMChangeKeys : WorkItem
	{
		KeyManager km;
		string oldpassword, newpassword;
		public KMChangeKeys (KeyManager km, string oldpassword, string newpassword)
		{
			this.km = km;
			// Each key is wrapped in double quotes, so an empty key becomes exactly two
			// characters, which is what the Length == 2 test below checks.
			this.oldpassword = '"' + oldpassword + '"';
			this.newpassword = '"' + newpassword + '"';
		}

		public override void Perform()
		{
			km.enableUI(false);
			try
			{
				km.setStatusText("Changing keys on controller...");

				ScriptingTelnet temp = new ScriptingTelnet(km.controllerAddress, 23, km.node.Timeout_TELNET);
				if (temp.Connect())
				{
					temp.WaitForText("Login:  ");
					temp.SendAndWait("admin", "Password:  ");
					temp.SendText(km.controllerPassword);
					
					temp.WaitForText(km.node.telnetPrompt());

					// The log is cleared after login so the success check sees only the command's
					// output.
					temp.ClearSessionLog();
					// With no old key only the new one is sent; otherwise both are sent, old key
					// first.
					if (oldpassword.Length == 2)
						temp.SendAndWait("set decryption key " + newpassword, km.node.telnetPrompt());
					else
						temp.SendAndWait("set decryption key " + oldpassword + " " + newpassword, km.node.telnetPrompt());
					temp.Disconnect();

					bool success = temp.SessionLog.Contains("SUCCESS");

					if (!success)
					{
						km.setStatusText("Key change failed.");
						km.enableUI(true);
						// Leaves without queuing the refresh, so the dialog keeps its current
						// keyed state.
						return;
					}
				}
				else
				{
					km.setStatusText("Key change failed, connection timeout -- close the key manager and try again.\n" +
					                 "Also, make sure the password and address for the controller are correct.");
				}
			}
			catch (Exception)
			{
				km.setStatusText("Key change failed -- close the key manager and try again.\n" +
				                 "Also, make sure the password and address for the controller are correct.");
			}
			km.enableUI(true);
			km.work.Add(new KMUpdateTelnetInfo(km));
		}
		
		
	}

	
}
