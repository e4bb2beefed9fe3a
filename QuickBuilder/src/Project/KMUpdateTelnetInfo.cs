/*
 * Queries a controller over telnet to find out whether it holds a decryption key, then records the
 * result on the KeyManager. isKeyed and didConnect decide which fields enableUI turns on, and the
 * status text tells the user what to enter next. A timeout or any exception resets both flags, so
 * the dialog stays locked.
 */
#region Using directives

using System;
using CTCThreadLib.Threading;
using QuickBuilder.Util;

#endregion

namespace QuickBuilder.Project
{
	internal class KMUpdateTelnetInfo : WorkItem
	{
		private KeyManager km;
		public KMUpdateTelnetInfo (KeyManager km)
		{
			this.km = km;
		}
		
		public override void Perform()
		{
			km.enableUI(false);
			try
			{
				km.setStatusText("Connecting to controller...");
				
				ScriptingTelnet temp = new ScriptingTelnet(km.controllerAddress, 23, km.node.Timeout_TELNET);
				if (temp.Connect())
				{
					temp.WaitForText("Login:  ");
					temp.SendAndWait("admin", "Password:  ");
					temp.SendText(km.controllerPassword);
					
					temp.WaitForText(km.node.telnetPrompt());
					// Clearing the log after login keeps the prompt text out of the check below.
					temp.ClearSessionLog();
					
					// The bare command with no key reports the key state; the controller counts as
					// keyed unless the reply contains "No Decryption".
					temp.SendAndWait("set decryption key", km.node.telnetPrompt());
					km.isKeyed = !temp.SessionLog.Contains("No Decryption");
					
					temp.Disconnect();
					// didConnect turns on the new key fields and buttons, and isKeyed also turns
					// on the old key field.
					km.didConnect = true;
					
					// The hint about the Generate button is added only while that button is
					// visible.
					string genKeyText = km.genkeyButton.Visible ? "\n\nYou can also use the 'Generate...' button to generate a cryptographically-safe random key." : "";
					
					if (!km.isKeyed)
						km.setStatusText("The controller is not presently keyed.\n\nEnter a new key (twice) and click 'Change' to " +
						                 "key the controller." + genKeyText);
					else
						km.setStatusText("The controller is presently keyed.\n\nIn order to change the key, enter the old and new keys and " +
						                 "click 'Change' to change the key in the controller.\n\nTo unkey the controller, leave the new key fields blank." + genKeyText);
				}
				else
				{
					km.setStatusText("Unable to connect to controller, timed out -- close the key manager and try again.\n"
					                 + "Also, make sure the password and address for the controller are correct.");
					// With both flags false, every input stays disabled after enableUI(true).
					km.isKeyed = km.didConnect = false;
				}
			}
			catch (Exception)
			{
				km.setStatusText("Unable to connect to controller -- close the key manager and try again.\n"
				                 + "Also, make sure the password and address for the controller are correct.");
				km.isKeyed = km.didConnect = false;
			}
			km.enableUI(true);
		}
	}

}
