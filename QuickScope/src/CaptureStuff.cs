/*
 * Runs a scope capture against a device connection: it waits for the capture start register to
 * read zero, writes the settings, depth and start code, polls until the device clears the
 * register, and then reads the time, digital I/O and analog channel arrays into a new
 * CaptureResults on the scope. performCapture calls the three steps in that order and stops at the
 * first result other than OK. The static legacy flag is shared by every call and every scope. Once
 * the newer start register fails to answer and the legacy register does, all later reads and
 * writes go to the legacy register pair.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using LorriRio;

namespace QuickScope
{
	/// <summary>
	/// Result of a capture step; any value other than OK ends performCapture and is returned as is.
	/// </summary>
	public enum QBCaptureResult
	{
		OK,
		TIMEOUT,
		COMMFAIL,
		STOPPED,
		INVALID,
		GUIDMISMATCH
	}
	
	
	// defines for QuickScope 4 capture methods
	public delegate QBCaptureResult QBCaptureAsynchMethodCaller(QBQuickScope scope);

	
	class QuickScopeCapture
	{
		public const int QS4_CAP_START = 0x8ccc;
		public const int QS4_CAP_DEPTH = 0x8ccd;
		
		public const int QS4_CAP_START_LEGACY = 501;
		public const int QS4_CAP_DEPTH_LEGACY = 502;
		/// <summary>
		/// Set to true only in waitCaptureClear, and nothing shown resets it, so the legacy switch
		/// lasts for the rest of the process.
		/// </summary>
		static bool legacy = false;
		
		// private methods for the capture process
		
		// wait for the START register to clear
		internal static QBCaptureResult waitCaptureClear(QBQuickScope scope)
		{
			scope.setCaptureText("Waiting...");

			bool outloop = false;
			while( outloop == false )
			{
				// On abort, zero is written to the start register before returning STOPPED.
				if( scope.abort )
				{
					if (legacy) {
						scope.con.put1(QS4_CAP_START_LEGACY, 0);
					} else {
						scope.con.put1(QS4_CAP_START, 0);
					}
					return QBCaptureResult.STOPPED;
				}
				int uv = 0;
				object o = null;
				if (legacy) {
					o = scope.con.get1(QS4_CAP_START_LEGACY);
				} else {
					o = scope.con.get1(QS4_CAP_START);
				}
				// A null reply counts as no answer from the current register, so the legacy
				// register is tried once; a reply there switches all later calls to the legacy
				// pair.
				if( o == null )
				{
					o = scope.con.get1(QS4_CAP_START_LEGACY);
					if (o == null)
					{
						return QBCaptureResult.COMMFAIL;
					}
					legacy = true;
				}
				uv = Convert.ToInt32(o);
				if( uv == 0 )
				{
					outloop = true;
				}
				else
				{
					System.Threading.Thread.Sleep(100);
				}
			}
			return QBCaptureResult.OK;
		}
		// start the capture process
		internal static QBCaptureResult startCapture(QBQuickScope scope, int startCode)
		{
			scope.setCaptureText("Initing...");
			scope.con.putCaptureSettings(scope.capset);
			
			int n_cap = scope.getCaptureDepth();
			// The value read from register 9989 is multiplied by the depth to give the expected
			// capture time in milliseconds, used only for the progress percentage. For example, 2
			// and a depth of 1000 give 2000 ms, so after 1000 ms the text shows 50%.
			object o = scope.con.get1(9989);
			if( o == null )
				return QBCaptureResult.COMMFAIL;
			int ktics = Convert.ToInt32(o);
			double timeout = (double)ktics * n_cap;
			
			// The depth is written before the start code, so the device has the depth when the
			// capture starts.
			if (legacy) {
				scope.con.put1(QS4_CAP_DEPTH_LEGACY, n_cap);
				scope.con.put1(QS4_CAP_START_LEGACY, startCode);
			} else {
				scope.con.put1(QS4_CAP_DEPTH, n_cap);
				scope.con.put1(QS4_CAP_START, startCode);
			}
			DateTime startTime = DateTime.Now;
			bool outloop = false;
			while( outloop == false )
			{
				if( scope.abort )
				{
					if (legacy) {
						scope.con.put1(QS4_CAP_START_LEGACY, 0);
					} else {
						scope.con.put1(QS4_CAP_START, 0);
					}
					return QBCaptureResult.STOPPED;
				}
				object o1 = null;
				if (legacy) {
					o1 = scope.con.get1(QS4_CAP_START_LEGACY);
				} else {
					o1 = scope.con.get1(QS4_CAP_START);
				}
				if( o1 == null )
				{
					return QBCaptureResult.COMMFAIL;
				}
				int uv = Convert.ToInt32(o1);
				double progress;
				switch( uv )
				{
					case 0:
						outloop = true;
						break;
					case 1:
					case 2:
						progress = (DateTime.Now-startTime).TotalMilliseconds*100/timeout;
						// Progress is held between 0 and 99 so the text never shows 100% while the
						// register is still non-zero.
						if( progress >= 100.0 )
							progress = 99.0;
						if( progress < 0 )
							progress = 0;
						scope.setCaptureText("Capturing... " + (int)(progress) + "%");
						System.Threading.Thread.Sleep(500);
						break;
					// State 3 restarts the clock, so the progress counts from the trigger and not
					// from the start request.
					case 3:
						scope.setCaptureText("Wait4Trig...");
						startTime = DateTime.Now;
						System.Threading.Thread.Sleep(500);
						break;
				}
			}
			return QBCaptureResult.OK;
		}
		// get captured data from the arrays
		internal static QBCaptureResult getCapturedData(QBQuickScope scope)
		{
			scope.setCaptureText("Loading...");
			scope.con.QS4_CAPTURE_DEPTH = scope.getCaptureDepth();
			
			scope.capres = new CaptureResults();
			scope.capres.time = scope.con.getCaptureDT();
			int captureReadLength = scope.capres.time.Length;
			// If the device returns fewer time samples than the requested depth, the capture is
			// INVALID.
			if (captureReadLength < scope.getCaptureDepth()) {
				return QBCaptureResult.INVALID;
			}
			// The scan starts at index 1, so a zero at index 0 is kept as a sample.
			for (int i = 1; i < captureReadLength; i++) {
				if (scope.capres.time[i] == 0) {
					// The samples end before the first zero after the start, e.g. a zero at
					// index 5 gives length 5.
					captureReadLength = i;
					break;
				}
			}
			Array.Resize<double>(ref scope.capres.time, captureReadLength);
			// Results now contains the actual length of the capture
			
			scope.capres.datalength = captureReadLength;
			scope.capres.ins = new List<int[]>();
			scope.capres.outs = new List<int[]>();
			scope.capres.data = new List<double[]>();
			for( int i = 0; i < 64; ++i )
			{
				scope.capres.ins.Add(new int[captureReadLength]);
				scope.capres.outs.Add(new int[captureReadLength]);
			}
			
			int di = 0;
			int oi = 0;
			// Four I/O words are read in turn, with di running from 0 to 3: words 0 and 1 fill
			// inputs 0–63 and words 2 and 3 fill outputs 0–63. Bit n of word a becomes channel
			// a*32+n, so a value of 5 in word 0 sets inputs 0 and 2 to 1 for that sample.
			for(int a = 0; a < 2; ++a )
			{
				uint[] iv = scope.con.getCaptureIO(di++);
				if (iv.Length < captureReadLength) {
					return QBCaptureResult.INVALID;
				}
				for(int b = 0; b < captureReadLength; ++b )
				{
					uint xint = (uint)1;
					for( int n = 0; n < 32; ++n )
					{
						scope.capres.ins[oi+n][b] = (xint&iv[b])==0?0:1;
						xint <<= 1;
					}
				}
				oi += 32;
			}
			oi = 0;
			for(int a = 0; a < 2; ++a )
			{
				uint[] ov = scope.con.getCaptureIO(di++);
				if (ov.Length < captureReadLength) {
					return QBCaptureResult.INVALID;
				}
				for(int b = 0; b < captureReadLength; ++b )
				{
					uint xint = (uint)1;
					for( int n = 0; n < 32; ++n )
					{
						scope.capres.outs[oi+n][b] = (xint&ov[b])==0?0:1;
						xint <<= 1;
					}
				}
				oi += 32;
			}
			LorriRio.CaptureSettings capset = scope.con.getCaptureSettings();
			// One entry is added for each of the 8 analog channels, even an unused one, so data[a]
			// and dataAvailable[a] always refer to channel a.
			for(int a = 0; a < 8; ++a )
			{
				if( capset.CaptureType[a] == -1 )
				{
					// not used
					scope.capres.data.Add(new double[0]);
					scope.capres.dataAvailable[a] = false;
				}
				else
				{
					double[] dv = scope.con.getCaptureData(a);
					if (dv.Length < captureReadLength) {
						return QBCaptureResult.INVALID;
					}
					Array.Resize<double>(ref dv, captureReadLength); // the captured data is probably longer than the time array
					scope.capres.data.Add(dv);
					scope.capres.dataAvailable[a] = true;
				}
			}
			return QBCaptureResult.OK;
		}
		
		// do a capture with the given mode
		// 3 = triggered
		// 1 = immediate
		internal static QBCaptureResult performCapture(QBQuickScope scope, int captureMode)
		{
			// Any exception from any step, including the GUID read, is reported as COMMFAIL.
			try {
				// check if the guid is the same
				if( scope.con.getSymbolTableGUID() != scope.guid ) // symbol table has been changed
				{
					return QBCaptureResult.GUIDMISMATCH;
				}
				
				// wait for start to clear
				QBCaptureResult ret = waitCaptureClear(scope);
				if( ret != QBCaptureResult.OK )
					return ret;
				
				// start capture
				ret = startCapture(scope, captureMode);
				if( ret != QBCaptureResult.OK )
					return ret;
				
				// load data from scope
				ret = getCapturedData(scope);
				return ret;
			} catch (Exception) {
				return QBCaptureResult.COMMFAIL;
			}
		}
		
		// public methods for the capture process
		public QBCaptureResult CaptureTriggered(QBQuickScope scope)
		{
			return performCapture(scope, 3);
		}
		
		public QBCaptureResult CaptureImmediately(QBQuickScope scope)
		{
			return performCapture(scope, 1);
		}
	}
	
	/// <summary>
	/// datalength equals the length of time and of each ins, outs and used data array after the
	/// trim.
	/// </summary>
	public class CaptureResults
	{
		public int datalength;
		public double[] time;
		public List<int[]> ins;
		public List<int[]> outs;
		public List<double[]> data;
		public bool[] dataAvailable = new bool[8];
	}
}
