using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LorriRio
{
	/// <summary>
	/// The register link over UDP (ctudp=, the default); framing in BinaryNetwork.cs.
	/// </summary>
	public class BinaryUDP : BinaryNetwork
	{
		private UdpClient udp;

		public BinaryUDP(string host) : this(host, defaultTimeout)
		{
		}

		public BinaryUDP(string host, int msTimeout) : base(host, msTimeout)
		{
		}

		protected override byte[] exchange(byte[] request, int sequence)
		{
			if (udp == null)
			{
				udp = new UdpClient(endpoint.AddressFamily);
				udp.Connect(endpoint);
			}
			udp.Client.ReceiveTimeout = rxTimeout;
			udp.Send(request, request.Length);
			while (true)
			{
				IPEndPoint from = null;
				byte[] reply = udp.Receive(ref from);
				// a late reply to an earlier request is dropped
				if (reply.Length >= 4 && BitConverter.ToInt32(reply, 0) == sequence) return reply;
			}
		}

		protected override void close()
		{
			if (udp != null) udp.Close();
			udp = null;
		}

		public override string ConnectionType
		{
			get { return "BinaryUDP (" + endpoint + ")"; }
		}
	}
}
