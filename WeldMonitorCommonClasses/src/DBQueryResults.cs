/*
 * Carries what a database query returned: a success flag, flags for whether samples or sample sets
 * were found, and the found items, each kept in a backing field behind an unchecked get/set
 * property.
 */
using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
	public class DBQueryResults : IDBQueryResults
	{
		#region Variables
		private bool _isSampleSetsFound = false;
		private bool _isSamplesFound = false;
		/// <summary>
		/// Starts empty, so callers can enumerate it before any setter runs.
		/// </summary>
		private List<SamplesContainer> _listOfSamplesFound = new List<SamplesContainer>();
		private bool _querySuccessful = false;
		private SimultaneousSamplesSet _sampleSetFound;
		/// <summary>
		/// Unlike the samples list, this starts as null until a setter assigns it.
		/// </summary>
		private List<SimultaneousSamplesSet> _listOfSampleSetsFound;
		#endregion
		#region Properties
		public bool IsSampleSetsFound
		{
			get
			{
				return _isSampleSetsFound;
			}
			set
			{
				_isSampleSetsFound = value;
			}
		}

		public bool IsSamplesFound
		{
			get
			{
				return _isSamplesFound;
			}
			set
			{
				_isSamplesFound = value;
			}
		}

		public List <SamplesContainer> ListOfSamplesFound
		{
			get
			{
				return _listOfSamplesFound;
			}
			set
			{
				_listOfSamplesFound = value;
			}
		}

		public bool QuerySuccessful
		{
			get
			{
				return _querySuccessful;
			}
			set
			{
				_querySuccessful = value;
			}
		}

		public SimultaneousSamplesSet SampleSetFound
		{
			get
			{
				return _sampleSetFound;
			}
			set
			{
				_sampleSetFound = value;
			}
		}

		public List <SimultaneousSamplesSet> ListOfSampleSetsFound
		{
			get
			{
				return _listOfSampleSetsFound;
			}
			set
			{
				_listOfSampleSetsFound = value;
			}
		}
		#endregion
	}
}
