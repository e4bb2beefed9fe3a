using System;
using System.Linq;
using LorriRio;
using Xunit;

namespace Tests
{
	[Collection("controller")]
	public class BinaryConnectionTests
	{
		const string Host = ControllerStandIn.Host;

		[Fact]
		public void ScalarRegistersAreWrittenAndRead()
		{
			BinaryConnection c = BinaryConnection.getConnection("ctudp=" + Host);
			c.put1(1200, 42);
			Assert.Equal(42, c.get1(1200));
			Assert.Equal(new object[] { 42, 10 }, c.getN(new object[] { 1200, 9989 }));
			// Register 70000 is rejected with DataError code -1000, not with some other exception.
			Assert.Equal(-1000, Assert.Throws<DataError>(() => c.get1(70000)).error);
		}

		[Fact]
		public void EachVariantTypeComesBackAsItsType()
		{
			BinaryConnection c = BinaryConnection.getConnection(Host, 1000);
			// Each case gives a variant type, a value written in some other form (a string, a
			// double or an int) and the value expected back, so a pass shows that the read
			// converts the value to the named type.
			object[][] cases = {
				new object[] { BinaryConnection.VARIANT_INTEGER, "-7", -7 },
				new object[] { BinaryConnection.VARIANT_UINTEGER, 4000000000.0, 4000000000u },
				new object[] { BinaryConnection.VARIANT_FLOAT, 1.5, 1.5f },
				new object[] { BinaryConnection.VARIANT_DOUBLE, "2.25", 2.25 },
				new object[] { BinaryConnection.VARIANT_STRING, 12, "12" },
				new object[] { BinaryConnection.VARIANT_BYTE, 200, (byte)200 },
			};
			foreach (object[] t in cases)
			{
				int type = (int)t[0];
				c.put1v(BinaryConnection.SPECIAL_QS4_OBJECT_REGISTER, type, 7, type, t[1]);
				Assert.Equal(t[2], c.get1v(BinaryConnection.SPECIAL_QS4_OBJECT_REGISTER, type, 7, type));
			}
			// Writing "abc" as an integer fails with code -1003.
			Assert.Equal(-1003, Assert.Throws<DataError>(() => c.put1v(100, BinaryConnection.VARIANT_INTEGER, 0, 0, "abc")).error);
		}

		[Fact]
		public void VectorsCrossTheAccessLimit()
		{
			BinaryConnection c = BinaryConnection.getConnection("cttcp=" + Host);
			// The values are 0, 3, 6 and so on up to 2997, so an element that is lost or moved
			// shows up in the comparison.
			object[] data = Enumerable.Range(0, 1000).Select(i => (object)(i * 3)).ToArray();
			c.putvector(4000, BinaryConnection.VARIANT_INTEGER, 0, 0, data);
			int xdim, ydim;
			c.getvprops(4000, out xdim, out ydim);
			// A vector comes back as a single row: xdim 1, ydim 1000.
			Assert.Equal(1, xdim);
			Assert.Equal(1000, ydim);
			object[,] back = c.getvarray(4000, BinaryConnection.VARIANT_INTEGER);
			Assert.Equal(data, Enumerable.Range(0, 1000).Select(i => back[0, i]).ToArray());
		}

		[Fact]
		public void SymbolTableAndGuidAreRead()
		{
			BinaryConnection c = BinaryConnection.getConnection(Host);
			Assert.Equal(4, c.getSymbolTableCount());
			Symbol s = c.getSymbol(1);
			Assert.Equal("tank.level", s.ToString());
			Assert.Equal(new[] { 3, 2 }, new[] { s.RegisterOrObjectNumber, s.PropertyNumber });
			Assert.False(s.IsRegister);
			Assert.Equal(1, s.CaptureType);
			Assert.Equal(BinaryConnection.VARIANT_DOUBLE, s.VariantType);
			Symbol axis = c.getSymbol(2);
			Assert.True(axis.IsAxisRegister);
			Assert.Equal(2, axis.CaptureType);
			Assert.True(c.getSymbol(0).IsRegister);
			// There are four symbols, numbered 0 to 3, so index 9 gives null rather than an error.
			Assert.Null(c.getSymbol(9));
			string guid = c.getSymbolTableGUID();
			Assert.Equal(36, guid.Length);
			Assert.Equal(guid, c.getSymbolTableGUID());
		}

		[Fact]
		public void MsbInfoCarriesTheAxisFault()
		{
			BinaryConnection c = BinaryConnection.getConnection(Host);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, 1, 1, 74, 1);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, 1, 1, 75, 12);
			// The values 12, 1, 7, 13 and 40 come back in fault1, faulted, faultFunction,
			// faultOpcode and faultMSBLine, so each property lands in its own field.
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, 1, 1, 269, 7);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, 1, 1, 270, 13);
			c.put1v(BinaryConnection.IPO_ACCESS_VARIABLE, 1, 1, 273, 40);
			MSBINFO m = c.getMSBInfo(1);
			Assert.Equal(32, m.maxMSBs);
			Assert.Equal(12, m.fault1);
			Assert.Equal(1, m.faulted);
			Assert.Equal(new[] { 7, 13, 40 }, new int[] { m.faultFunction, m.faultOpcode, m.faultMSBLine });
			Assert.Equal(0, c.getMSBInfo(0).fault1);
		}

		[Fact]
		public void HostStringsPickTheTransport()
		{
			// With no prefix, and in upper case, the host still gets a UDP connection.
			Assert.StartsWith("BinaryUDP", BinaryConnection.getConnection(Host.ToUpper()).ConnectionType);
			Assert.StartsWith("BinaryTCP", BinaryConnection.getConnection("cttcp=" + Host).ConnectionType);
			// A trailing "+" gives a BinaryCache, and asking again returns that same instance.
			BinaryConnection cached = BinaryConnection.getConnection("ctudp=" + Host + ":" + BinaryNetwork.defaultPort + "+");
			Assert.IsType<BinaryCache>(cached);
			Assert.Same(cached, BinaryConnection.getConnection("ctudp=" + Host + ":" + BinaryNetwork.defaultPort + "+"));
			BinaryConnection single = BinaryConnection.getConnection("cttcp=" + Host + ":" + BinaryNetwork.defaultPort + "-");
			single.put1(1300, 5);
			Assert.Equal(5, single.get1(1300));
			// The value written through the "-" connection is read back through the cached one.
			Assert.Equal(5, cached.get1(1300));
			// Port 9 gives null, while a port that is not a number throws DataError 7.
			Assert.Null(BinaryConnection.getConnection("ctudp=" + Host + ":9"));
			Assert.Equal(7, Assert.Throws<DataError>(() => BinaryConnection.getConnection("cttcp=" + Host + ":port")).error);
		}

		[Fact]
		public void DiscoveryFindsTheStandIn()
		{
			Assert.Equal(new[] { Host }, BinaryConnection.discoverControllers());
			Assert.Equal(new[] { Host }, BinaryConnection.discoverControllers());
		}
	}
}
