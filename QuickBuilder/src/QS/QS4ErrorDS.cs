/*
 * Keeps one shared list of QS4ErrorInfo entries, reached through Instance, which creates it on
 * first read. The list itself is handed out as DataSource. When there are subscribers, each add or
 * clear raises ListChanged so a bound view can refresh: ItemChanged with the new index after
 * addError, and Reset after any clear. ErrorCount is a separate running tally: addError raises it
 * only for entries above informational severity, and every clear method sets it back to zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuickBuilder.QS
{
	public class QS4ErrorDS
	{
		readonly
		List<QS4ErrorInfo> errorList;
		int errorCount;

		static QS4ErrorDS _instance;

		QS4ErrorDS()
		{
			errorList = new List<QS4ErrorInfo>();
			errorCount = 0;
		}

		public
		static QS4ErrorDS Instance
		{
			get
			{
				if(_instance != null)
					return _instance;

				_instance = new QS4ErrorDS();
				return _instance;
			}
		}

		//	DataSource required for the ReportTool
		public
		object DataSource
		{
			get{return errorList;}
		}

		public
		int ErrorCount
		{
			get{return errorCount;}
		}

		public
		int Count
		{
			get{return errorList.Count;}
		}

		/// <summary>
		/// Out-of-range indexes, whether negative or past the end, yield null instead of throwing.
		/// </summary>
		public
		QS4ErrorInfo this[int index]
		{
			get
			{
				if(index < 0)
					return null;
				if(index >= errorList.Count)
					return null;
				return errorList[index];
			}
		}

		private
		ListChangedEventHandler _ListChanged;

		//	Notify any dependents using ListChanged
		public
		void ClearErrors()
		{
			lock(this)
				errorList.Clear();

			errorCount = 0;
			if(_ListChanged != null)
				_ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, null));
		}

		//	Notify any dependents using ListChanged
		public
		void ClearTranslationErrors()
		{
			errorCount = 0;
			// Only entries numbered below 8000 are removed; higher-numbered ones stay in the list.
			errorList.RemoveAll((QS4ErrorInfo info) => {return info.ErrorNo < 8000;});
			if(_ListChanged != null)
				_ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, null));
		}

		//	Notify any dependents using ListChanged
		public
		void ClearErrorsForObject(object obj)
		{
			errorCount = 0;
			// Entries whose errorObject is null are never removed; the others match through
			// obj.Equals, so a null obj throws once an entry with an errorObject is reached.
			errorList.RemoveAll((QS4ErrorInfo info) =>
				{return info.errorObject != null ? obj.Equals(info.errorObject) : false;});

			if(_ListChanged != null)
				_ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, null));
		}

		public
		bool ErrorsExist()
		{
			// Counts only entries numbered 8000 or above whose severity ranks above informational;
			// errorCount plays no part here.
			foreach(QS4ErrorInfo info in errorList)
				if((info.ErrorNo >= 8000) && ((int)info.Severity > (int)QS4ErrorType.informational))
					return true;
			return false;
		}

		// This lets you add PLC Errors from the UI
		// Notify any dependents using ListChanged
		public
		void addError(QS4ErrorInfo item)
		{
			int i;
			lock(this)
				errorList.Add(item);
			// IndexOf finds the first equal entry, so re-adding an item already in the list
			// reports the earlier position.
			i = errorList.IndexOf(item);
			if(_ListChanged != null)
				if(i < 0)
					_ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, null));
				else
					_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, i, i));
			if((int)item.Severity > (int)QS4ErrorType.informational)
				errorCount++;
		}

		// DataSource listens to ListChangedEvents that we
		// send to anyone interested.
		public
		event ListChangedEventHandler ListChanged
		{
			add { _ListChanged += value; }
			remove { _ListChanged -= value; }
		}
	}
}
