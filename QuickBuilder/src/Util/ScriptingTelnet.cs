/*
 * Runs a scripted text session over a raw TCP socket. Connect resolves the host, opens the socket
 * under a 5-second timer, then starts an asynchronous receive that re-arms itself and appends each
 * chunk to two strings. _WorkingData is what the WaitFor methods poll and then clear. _FullLog
 * also gathers sent text, is searched by FindStringBetween and lasts until ClearSessionLog.
 * Connect must run first, because the send and wait methods use the socket it creates.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Threading;
using System.IO;

namespace QuickBuilder.Util
{
	public class ScriptingTelnet
	{
		#region Private Data

        private string address;
		/// <summary>
		/// Single receive buffer reused by every BeginReceive; only one receive is pending at a
		/// time because each callback re-arms the next.
		/// </summary>
		private byte[] buffer = new byte[32767];
		private readonly int port;
		private Socket s;
		private readonly int timeout;
		private string _WorkingData = "";
		private string _FullLog = "";
		private bool connectionTimedOut;

		#endregion

		#region Public Methods and Properties

		public ScriptingTelnet(string Address, int Port, int CommandTimeoutMilliSeconds)
		{
            // Text up to the first '=' is dropped, so "host=plc1" connects to "plc1"; an '=' at
            // index 0 leaves the address unchanged.
            int pos = Address.IndexOf('=');
            if (pos > 0)
            {
                Address = Address.Substring(pos + 1);
            }

			address = Address;
			port = Port;
			timeout = CommandTimeoutMilliSeconds;
		}

		private void OnReceivedData(IAsyncResult ar)
		{
			Socket socket = (Socket) ar.AsyncState;
			if (!socket.Connected)
				return;

			try
			{
				int bytesRead = socket.EndReceive(ar);
				// A zero-byte read means the remote side closed, so the socket is shut down and no
				// further receive is queued.
				if (bytesRead > 0)
				{
					string receivedData = Encoding.ASCII.GetString(buffer, 0, bytesRead);
					_WorkingData += receivedData;
					_FullLog += receivedData;

					AsyncCallback callback = new AsyncCallback(OnReceivedData);
					socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, callback, socket);
				}
				else
				{
					socket.Shutdown(SocketShutdown.Both);
					socket.Close();
				}
			}
			catch (SocketException)
			{
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
				}
				try
				{
					socket.Close();
				}
				catch (Exception)
				{
				}
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void DoSend(string strText)
		{
			if (!s.Connected)
				throw new IOException("Socket is not connected in 'DoSend'");

			byte[] data = new byte[strText.Length];

			for (int i = 0; i < strText.Length; i++)
			{
				// One byte per character; Convert.ToByte throws OverflowException for any
				// character above 255.
				byte b = Convert.ToByte(strText[i]);
				data[i] = b;
			}

			s.Send(data, 0, data.Length, SocketFlags.None);
		}

		public bool Connect()
		{
			try
			{
				IPAddress[] addresses = Dns.GetHostAddresses(address);
				// Only the first resolved address is tried.
				if (addresses.Length == 0) return false;
				IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], port);

				s = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

				// If the socket is still unconnected when the timer fires, OnTimedEvent closes it,
				// making the blocking Connect throw, and the catch below returns false.
				System.Timers.Timer t = new System.Timers.Timer();
				t.Elapsed += new ElapsedEventHandler(OnTimedEvent);
				t.Interval = 5000;
				connectionTimedOut = false;
				t.Enabled = true;
				try
				{
					s.Connect(ipEndPoint);
				}
				finally
				{
					t.Enabled = false;
					t.Dispose();
				}

				// Checked after Connect returns, in case the timer marked the attempt as timed
				// out.
				if (connectionTimedOut) return false;

				AsyncCallback callback = new AsyncCallback(OnReceivedData);
				s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, callback, s);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			if (!s.Connected)
			{
				s.Close();
				connectionTimedOut = true;
			}
		}

		public void Disconnect()
		{
			if (s != null && s.Connected)
			{
				// Sends quit and pauses half a second before shutdown so the remote end can act on
				// it; shutdown and close errors are ignored.
				DoSend("quit");
				System.Threading.Thread.Sleep(500);

				try
				{
					s.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
				}
			}

			if (s != null)
			{
				try
				{
					s.Close();
				}
				catch (Exception)
				{
				}	
			}
		}

		public string WaitForText(string DataToWaitFor, bool foobar)
		{
			if (!s.Connected)
				throw new IOException("Socket is not connected in 'WaitForText'");

			long ncbStorePtr;
			long ncbCurrentTime;
			ncbStorePtr = DateTime.Now.AddMilliseconds(timeout).Ticks;

			// Matches against everything received since the last clear, then clears it and returns
			// the text it matched in.
			while (_WorkingData.ToLower().IndexOf(DataToWaitFor.ToLower()) == -1)
			{
				ncbCurrentTime = DateTime.Now.Ticks;
				if (ncbCurrentTime > ncbStorePtr)
					throw new Exception("Timeout");

				System.Threading.Thread.Sleep(1);
			}

			string received = _WorkingData;
			_WorkingData = "";
			return received;
		}

		public void WaitForText(string DataToWaitFor)
		{
			if (!s.Connected)
				throw new IOException("Socket is not connected in 'WaitForText'");

			long ncbStorePtr;
			long ncbCurrentTime;
			ncbStorePtr = DateTime.Now.AddMilliseconds(timeout).Ticks;
			// Matching is case-insensitive. On success all received text is discarded, including
			// anything that arrived after the match.
			while (_WorkingData.ToLower().IndexOf(DataToWaitFor.ToLower()) == -1)
			{
				ncbCurrentTime = DateTime.Now.Ticks;
				if (ncbCurrentTime > ncbStorePtr)
					throw new Exception("Timeout");

				System.Threading.Thread.Sleep(1);
			}

			_WorkingData = "";
		}

        public void WaitForText_DeviceCheck(string DataToWaitFor, string DataAltDevice)
        {
            if (!s.Connected)
                throw new IOException("Socket is not connected in 'WaitForText'");

            long ncbStorePtr;
            long ncbCurrentTime;
            ncbStorePtr = DateTime.Now.AddMilliseconds(timeout).Ticks;
            while (_WorkingData.ToLower().IndexOf(DataToWaitFor.ToLower()) == -1)
            {
                // The alternate text is only checked while the expected text is missing, so if
                // both have arrived the wait succeeds.
                if (_WorkingData.ToLower().IndexOf(DataAltDevice.ToLower()) != -1)
                    throw new Exception("Wrong Compiler Setting for device");

                ncbCurrentTime = DateTime.Now.Ticks;
                if (ncbCurrentTime > ncbStorePtr)
                    throw new Exception("Timeout");

                System.Threading.Thread.Sleep(1);
            }

            _WorkingData = "";
        }

        public int WaitForText(string DataToWaitFor, string BreakCharacter)
		{
			if (!s.Connected)
				throw new IOException("Socket is not connected in 'DoSend'");

			long ncbStorePtr;
			long ncbCurrentTime;
			ncbStorePtr = DateTime.Now.AddMilliseconds(timeout).Ticks;

            // Each character of BreakCharacter splits the alternatives; with "|", "OK|ERR" becomes
            // OK and ERR.
            string[] strings = DataToWaitFor.Split(BreakCharacter.ToCharArray());
            int returnValue = -1;
            while (returnValue == -1 )
			{
				ncbCurrentTime = DateTime.Now.Ticks;
				if (ncbCurrentTime > ncbStorePtr)
					throw new Exception("Timeout");

				System.Threading.Thread.Sleep(1);

	            // A later match overwrites an earlier one, so if OK and ERR were both received the
	            // result is 1. This overload does not clear _WorkingData, so the same text can
	            // match again.
	            for (int counter = 0; counter < strings.Length; counter++)
		        {
			        if (_WorkingData.ToLower().IndexOf(strings[counter].ToLower()) != -1)
				        returnValue = counter;
		        }
			}

		    return returnValue;
		}

		public void SendText(string Message, bool SuppressCarriageReturn)
		{
            // Sent text is also written to _FullLog, so the log interleaves both directions of the
            // session.
            if (!SuppressCarriageReturn)
            {
                _FullLog = _FullLog + Message + "\r";
                DoSend(Message + "\r");
            }
            else
            {
                _FullLog += Message;
                DoSend(Message);
            }
		}

		public void SendText(string Message)
		{
			_FullLog = _FullLog + Message + "\r";
			DoSend(Message + "\r");
		}

		public void WaitAndSend(string WaitFor, string Message)
		{
			WaitForText(WaitFor);
			SendText(Message);
		}

		public void SendAndWait(string Message, string WaitFor)
		{
			SendText(Message);
			WaitForText(WaitFor);
		}

		public int SendAndWait(string Message, string WaitFor, string BreakCharacter)
		{
			SendText(Message);
            return WaitForText(WaitFor, BreakCharacter);
		}

		public string SessionLog
		{
			get { return _FullLog; }
		}

		public void ClearSessionLog()
		{
			_FullLog = "";
		}

		public string FindStringBetween(string StartingString, string EndingString, string ReturnIfNotFound)
		{
			// The search is case-insensitive and the result is trimmed; with "Ver:" and "\r"
			// around " 2.1 " in the log it returns "2.1".
			int start = _FullLog.ToLower().IndexOf(StartingString.ToLower());
			if (start == -1) return ReturnIfNotFound;
			start += StartingString.Length;

			int end = _FullLog.ToLower().IndexOf(EndingString.ToLower(), start);
			if (end == -1) return ReturnIfNotFound;

			return _FullLog.Substring(start, end - start).Trim();
		}

		#endregion
	}
}
