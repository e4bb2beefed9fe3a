using System;
using System.Collections.Generic;

namespace QuickBuilder.QS
{
	public class QS4ParseVar : IComparer<QS4ParseVar>
	{
		public int pos=-1;
		public string conmod; // may be local "", module, controller, explicit controller, or skc controller
		public string var;
		public bool isLocal()
		{
			if(conmod==null)
				return true;
			if(conmod.Length==0) // if somehow the param is "", it should be seen as local
				return true;
			return false;
		}

		#region to tree accessors

		public bool compareNameOnly=false;
		// because this is used to compare when adding import nodes (with duplicate names)
		// in QSP, its override must allow for better comparison between names only
		public override string ToString()
		{
			return var;
		}

		public int Compare(QS4ParseVar x,QS4ParseVar y)
		{
			// Entries with the same name sort by pos, unless compareNameOnly is set, in which case
			// same names compare equal.
			if(!compareNameOnly&&x.ToString().Equals(y.ToString()))
				return x.pos-y.pos;
			// Uses culture-sensitive string comparison; a null var throws NullReferenceException.
			return x.ToString().CompareTo(y.ToString());
		}
		#endregion to tree accessors
	}
}
