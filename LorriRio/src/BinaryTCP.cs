/*
 * Sends each request over a TCP connection that is opened on first use, then reads back one reply.
 * Both directions are framed by a 4-byte length, written and read with BinaryWriter/BinaryReader,
 * which use little-endian order. close drops the client, so the next exchange opens a new
 * connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LorriRio
{
	/// <summary>
	/// The register link over TCP (cttcp=); each packet is preceded by its int32 length.
	/// </summary>
	public class BinaryTCP : BinaryNetwork
	{
		private TcpClient tcp;
		private BinaryReader reader;
		private BinaryWriter writer;

		public BinaryTCP(string host) : this(host, defaultTimeout)
		{
		}

		public BinaryTCP(string host, int msTimeout) : base(host, msTimeout)
		{
		}

		protected override byte[] exchange(byte[] request, int sequence)
		{
			if (tcp == null)
			{
				tcp = new TcpClient(endpoint.AddressFamily);
				// rxTimeout also bounds how long the connect may take.
				if (!tcp.ConnectAsync(endpoint.Address, endpoint.Port).Wait(rxTimeout)) throw new IOException("connect timed out");
				tcp.NoDelay = true;
				reader = new BinaryReader(tcp.GetStream());
				writer = new BinaryWriter(tcp.GetStream());
			}
			// The timeout is set again on each exchange, so changes to rxTimeout apply to the next
			// reply.
			tcp.ReceiveTimeout = rxTimeout;
			writer.Write(request.Length);
			writer.Write(request);
			writer.Flush();
			int length = reader.ReadInt32();
			byte[] reply = reader.ReadBytes(length);
			// ReadBytes returns fewer bytes when the stream ends early, so a short reply is turned
			// into EndOfStreamException.
			if (reply.Length != length) throw new EndOfStreamException();
			return reply;
		}

		protected override void close()
		{
			if (tcp != null) tcp.Close();
			tcp = null;
		}

		public override string ConnectionType
		{
			get { return "BinaryTCP (" + endpoint + ")"; }
		}
	}
}
