/*
 * Holds the criteria for one sample database query. Most filters are a boolean switch next to the
 * value it uses, such as the date range, sample names, serial, weldment and item numbers, and a
 * GUID. It also has slots for the outcome and the returned samples. Clone copies only the
 * criteria, so a copy can be changed and rerun without touching the original's results.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using MathNet.Numerics.Distributions;
using Microsoft.Win32;
using NLog;
using Ookii.Dialogs.Wpf;
using SciChart.Charting.Model.DataSeries;

namespace WeldMonitorCommonClasses
{
	public class DBQuery : IDBQuery
	{
		public bool QuerySuccessful { get; set; }

		public IList<SamplesContainer> QueryResults { get; set; }

		public bool IsFilterByDate { get; set; }
		public DateTime StartPeriod { get; set; }
		public DateTime EndPeriod { get; set; }
		public bool IsFilterByType { get; set; }
		public bool IsSynthetic { get; set; }
		public bool IsFilterBySampleNames { get; set; }
		public List<string> SampleNames { get; set; }
		public bool IsFilterBySerialNumber { get; set; }
		public string SerialNumber { get; set; }
		public bool IsFilterByWeldmentNumber { get; set; }
		public string WeldmentNumber { get; set; }
		public bool IsFilterByItemNumber { get; set; }
		public string ItemNumber { get; set; }

		public bool IsFilterBySampleSet { get; set; }

		public bool IsFilterByGUID { get; set; }

		public string GUID { get; set; }

		/// <summary>
		/// QuerySuccessful and QueryResults are not copied, so the clone starts with false and
		/// null.
		/// </summary>
		public object Clone()
		{
			IDBQuery clonedDBQuery = new DBQuery();

			clonedDBQuery.EndPeriod = EndPeriod;
			clonedDBQuery.StartPeriod = StartPeriod;
			clonedDBQuery.IsFilterByDate = IsFilterByDate;
			clonedDBQuery.IsFilterByItemNumber = IsFilterByItemNumber;
			clonedDBQuery.IsFilterBySampleNames = IsFilterBySampleNames;
			clonedDBQuery.IsFilterBySerialNumber = IsFilterBySerialNumber;
			clonedDBQuery.IsFilterByType = IsFilterByType;
			clonedDBQuery.IsFilterByWeldmentNumber = IsFilterByWeldmentNumber;
			clonedDBQuery.IsFilterByGUID = IsFilterByGUID;
			clonedDBQuery.IsSynthetic = IsSynthetic;
			clonedDBQuery.ItemNumber = ItemNumber;
			// Assigns the same list instance, so adding or removing names through either query
			// affects both.
			clonedDBQuery.SampleNames = SampleNames;
			clonedDBQuery.SerialNumber = SerialNumber;
			clonedDBQuery.WeldmentNumber = WeldmentNumber;
			clonedDBQuery.GUID = GUID;
			clonedDBQuery.IsFilterBySampleSet = IsFilterBySampleSet;

			return clonedDBQuery;
		}
	}
}
