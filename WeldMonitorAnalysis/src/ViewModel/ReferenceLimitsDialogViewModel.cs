using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NLog;
using WeldMonitorAnalysis.Model;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorAnalysis.ViewModel
{
	/// <summary>
	/// Edits the upper and lower reference limits of the selected channel. Each value has a text
	/// property bound to its input and a numeric property. Valid text updates the number, and the
	/// number writes its text back.
	/// </summary>
	internal class ReferenceLimitsDialogViewModel : INotifyPropertyChanged, IDataErrorInfo
	{
		public ReferenceLimitsCreator ReferenceLimitsCreator { get; set; }

		/// <summary>
		/// While true, value and selection changes stay in this view model. They are not forwarded
		/// to ReferenceLimitsCreator, and a channel change does not reload stored limits.
		/// </summary>
		public bool SuspendUpdates { get; set; }

		bool upperLimitSelected = false;
		public bool UpperLimitSelected
		{
			get { return upperLimitSelected; }
			set
			{
				if (upperLimitSelected != value)
				{
					upperLimitSelected = value;
					if (!SuspendUpdates)
						ReferenceLimitsCreator.UpperLimitSelectedChanged(upperLimitSelected, upperLimitSegmentSize, upperLimitOffset);
					OnPropertyChanged("UpperLimitSelected");
				}
			}
		}

		/// <summary>
		/// Invalid text stays for display, but the numeric value keeps its last valid entry. This
		/// check shows no message box; the indexer does that.
		/// </summary>
		string upperLimitSegmentSizeString = "0";
		public string UpperLimitSegmentSizeString
		{
			get { return upperLimitSegmentSizeString; }
			set
			{
				if (upperLimitSegmentSizeString != value)
				{
					upperLimitSegmentSizeString = value;
					if (string.IsNullOrEmpty(ValidateSegmentSize(upperLimitSegmentSizeString, false)))
						UpperLimitSegmentSize = (int.Parse(value));
					OnPropertyChanged("UpperLimitSegmentSizeString");
				}
			}
		}

		int upperLimitSegmentSize;
		public int UpperLimitSegmentSize
		{
			get { return upperLimitSegmentSize; }
			set
			{
				if (upperLimitSegmentSize != value)
				{
					upperLimitSegmentSize = value;
					// Example: typing "05" parses to 5, which writes "5" back through the string
					// setter. "5" parses to 5 again, and the equality check ends the loop, so the
					// box shows "5". The numeric property raises no change notification of its
					// own.
					UpperLimitSegmentSizeString = upperLimitSegmentSize.ToString();
					if (!SuspendUpdates)
						ReferenceLimitsCreator.UpperLimitSelectedChanged(upperLimitSelected, upperLimitSegmentSize, upperLimitOffset);
				}
			}
		}

		string upperLimitOffsetString = "0";
		public string UpperLimitOffsetString
		{
			get { return upperLimitOffsetString; }
			set
			{
				if (upperLimitOffsetString != value)
				{
					upperLimitOffsetString = value;
					if (string.IsNullOrEmpty(ValidateOffset(upperLimitOffsetString, false)))
						UpperLimitOffset = double.Parse(value);
					OnPropertyChanged("UpperLimitOffsetString");
				}
			}
		}

		double upperLimitOffset;
		public double UpperLimitOffset
		{
			get { return upperLimitOffset; }
			set
			{
				if (upperLimitOffset != value)
				{
					upperLimitOffset = value;
					// ToString and double.Parse both use the current culture, so the written-back
					// text parses to the same value.
					UpperLimitOffsetString = upperLimitOffset.ToString();
					if (!SuspendUpdates)
						ReferenceLimitsCreator.UpperLimitSelectedChanged(upperLimitSelected, upperLimitSegmentSize, upperLimitOffset);
				}
			}
		}

		bool lowerLimitSelected;
		public bool LowerLimitSelected
		{
			get { return lowerLimitSelected; }
			set
			{
				if (lowerLimitSelected != value)
				{
					lowerLimitSelected = value;
					if (!SuspendUpdates)
						ReferenceLimitsCreator.LowerLimitSelectedChanged(lowerLimitSelected, lowerLimitSegmentSize, lowerLimitOffset);
					OnPropertyChanged("LowerLimitSelected");
				}
			}
		}

		string lowerLimitSegmentSizeString = "0";
		public string LowerLimitSegmentSizeString
		{
			get { return lowerLimitSegmentSizeString; }
			set
			{
				if (lowerLimitSegmentSizeString != value)
				{
					lowerLimitSegmentSizeString = value;
					if (string.IsNullOrEmpty(ValidateSegmentSize(lowerLimitSegmentSizeString, false)))
						LowerLimitSegmentSize = (int.Parse(value));
					OnPropertyChanged("LowerLimitSegmentSizeString");
				}
			}
		}

		int lowerLimitSegmentSize;
		public int LowerLimitSegmentSize
		{
			get { return lowerLimitSegmentSize; }
			set
			{
				if (lowerLimitSegmentSize != value)
				{
					lowerLimitSegmentSize = value;
					LowerLimitSegmentSizeString = lowerLimitSegmentSize.ToString();
					if (!SuspendUpdates)
						ReferenceLimitsCreator.LowerLimitSelectedChanged(lowerLimitSelected, lowerLimitSegmentSize, lowerLimitOffset);
				}
			}
		}

		string lowerLimitOffsetString = "0";
		public string LowerLimitOffsetString
		{
			get { return lowerLimitOffsetString; }
			set
			{
				if (lowerLimitOffsetString != value)
				{
					lowerLimitOffsetString = value;
					if (string.IsNullOrEmpty(ValidateOffset(lowerLimitOffsetString, false)))
						LowerLimitOffset = double.Parse(value);
					OnPropertyChanged("LowerLimitOffsetString");
				}
			}
		}

		double lowerLimitOffset;
		public double LowerLimitOffset
		{
			get { return lowerLimitOffset; }
			set
			{
				if (lowerLimitOffset != value)
				{
					lowerLimitOffset = value;
					LowerLimitOffsetString = lowerLimitOffset.ToString();
					if (!SuspendUpdates)
						ReferenceLimitsCreator.LowerLimitSelectedChanged(lowerLimitSelected, lowerLimitSegmentSize, lowerLimitOffset);
				}
			}
		}

		ObservableCollection<string> channelList = new ObservableCollection<string>();

		/// <summary>
		/// Gets or sets the channel list.
		/// </summary>
		/// <value>
		/// The channel list.
		/// </value>
		public ObservableCollection<string> ChannelList
		{
			get { return channelList; }
			set
			{
				channelList = value;
				OnPropertyChanged("ChannelList");
			}
		}

		string selectedChannel = "";
		public string SelectedChannel
		{
			get { return selectedChannel; }
			set
			{
				if (selectedChannel != value)
				{
					selectedChannel = value;
					// The creator learns the new channel before ReferenceLimitsChannelChanged
					// runs, so any limits forwarded from there apply to that channel.
					ReferenceLimitsCreator.SelectedChannel = selectedChannel;

					if (!SuspendUpdates)
						ReferenceLimitsChannelChanged(selectedChannel); // want to know if user changed it

					OnPropertyChanged("SelectedChannel");
				}
			}
		}
		/// <summary>
		/// Refreshes the reference limits from RefLimits with new channel name.
		/// </summary>
		/// <param name="channelName">Name of the channel.</param>
		private void ReferenceLimitsChannelChanged(string channelName)
		{
			ReferenceLimit refLimit = new ReferenceLimit();

			// check to see if we have edited values for this channel
			ReferenceLimit retrievedRefLimit = ReferenceLimitsCreator.RefLimits.Find(x => x.ChannelName == channelName);
	
			// Take a snapshot of the stored values first. Each setter below forwards to
			// ReferenceLimitsCreator, which could alter the stored entry before the remaining
			// fields are read.
			if (retrievedRefLimit != null)
			{
				// create a new limits object from values in ReferenceLimitsCreator
				refLimit = new ReferenceLimit()
				{
					UpperLimitSelected = retrievedRefLimit.UpperLimitSelected,
					UpperLimitSegmentSize = retrievedRefLimit.UpperLimitSegmentSize,
					UpperLimitOffset = retrievedRefLimit.UpperLimitOffset,
					UpperLimitFraction = retrievedRefLimit.UpperLimitFraction,
					LowerLimitSelected = retrievedRefLimit.LowerLimitSelected,
					LowerLimitSegmentSize = retrievedRefLimit.LowerLimitSegmentSize,
					LowerLimitOffset = retrievedRefLimit.LowerLimitOffset,
					LowerLimitFraction = retrievedRefLimit.LowerLimitFraction,
					HasBeenEdited = retrievedRefLimit.HasBeenEdited
				};
			}

			// if there was an edited version, 
			// then update the UpperLimitSelected etc... For any that are true
			if (refLimit.HasBeenEdited)
			{
				// SuspendUpdates is false on this path, so every assignment that changes a value
				// is also forwarded to ReferenceLimitsCreator.
				UpperLimitSelected = refLimit.UpperLimitSelected;
				UpperLimitSegmentSize = refLimit.UpperLimitSegmentSize;
				UpperLimitOffset = refLimit.UpperLimitOffset;
				LowerLimitSelected = refLimit.LowerLimitSelected;
				LowerLimitSegmentSize = refLimit.LowerLimitSegmentSize;
				LowerLimitOffset = refLimit.LowerLimitOffset;
			}
			else // else this channel hasn't been given explicit settings so create it with the default settings
			{ 
				// whatever the settings are of upperLimitSelected etc is what we want to now apply to the new channel
				if (upperLimitSelected)
				{
					// then update reflimits, which will update this vm
					ReferenceLimitsCreator.UpperLimitSelectedChanged(upperLimitSelected, upperLimitSegmentSize, UpperLimitOffset);
				}

				// Values the new channel has no stored entry for carry over from the previous
				// channel. Only checked limits are sent to the creator; unchecked ones are not
				// recorded.
				if (lowerLimitSelected)
				{
					// then update reflimits, which will update this vm
					ReferenceLimitsCreator.LowerLimitSelectedChanged(lowerLimitSelected, lowerLimitSegmentSize, lowerLimitOffset);
				}
			}	
		}

		Dictionary<string, bool> validProperties;
		bool allPropertiesValid;
		
		public ReferenceLimitsDialogViewModel()
		{
			// All four inputs start invalid, so AllPropertiesValid stays false until each one has
			// been validated once without error.
			validProperties = new Dictionary<string, bool>();
			validProperties.Add("UpperLimitSegmentSizeString", false);
			validProperties.Add("UpperLimitOffsetString", false);
			validProperties.Add("LowerLimitSegmentSizeString", false);
			validProperties.Add("LowerLimitOffsetString", false);
		}

		#region error checking code
		/// <summary>
		/// There is no object-level error; errors are reported per property through the indexer.
		/// </summary>
		public string Error { get { return null; } }

		public string this[string columnName]
		{
			get
			{
				string message = "";

				switch (columnName)
				{
					case "UpperLimitSegmentSizeString":
						{
							// Binding queries this indexer repeatedly, and each query that finds
							// an invalid value shows a message box.
							message = ValidateSegmentSize(UpperLimitSegmentSizeString, true);
						}
						break;
					case "UpperLimitOffsetString":
						{
							message = ValidateOffset(UpperLimitOffsetString, true);
						}
						break;
					case "LowerLimitSegmentSizeString":
						{
							message = ValidateSegmentSize(LowerLimitSegmentSizeString, true);
						}
						break;
					case "LowerLimitOffsetString":
						{
							message = ValidateOffset(LowerLimitOffsetString, true);
						}
						break;
				}

				if (string.IsNullOrEmpty(message))
				{
					// Any other property name queried is added here as valid, so it can never make
					// AllPropertiesValid false.
					validProperties[columnName] = true;
				}
				else
				{
					validProperties[columnName] = false;
				}

				ValidateProperties();
				// Asks WPF to re-query CanExecute so commands that depend on AllPropertiesValid
				// update.
				CommandManager.InvalidateRequerySuggested();
				return message;
			}
		}

		/// <summary>
		/// Gets a value indicating whether all properties are valid.
		/// </summary>
		/// <value>
		///   <c>true</c> if all properties are valid; otherwise, <c>false</c>.
		/// </value>
		public bool AllPropertiesValid
		{ get { return allPropertiesValid; } set { allPropertiesValid = value; OnPropertyChanged("AllPropertiesValid"); } }

		/// <summary>
		/// Validates the properties.
		/// </summary>
		private void ValidateProperties()
		{
			foreach (bool valid in validProperties.Values)
			{
				if (!valid)
				{
					AllPropertiesValid = false;
					return;
				}
			}
			AllPropertiesValid = true;
		}

		/// <summary>
		/// Validates the segment size.
		/// </summary>
		/// <param name="input">The input string.</param>
		/// <param name="displayMessageBox">if set to <c>true</c> [display message box].</param>
		/// <returns></returns>
		string ValidateSegmentSize(string input, bool displayMessageBox)
		{
			string error = string.Empty;
			int output;
			if (int.TryParse(input, out output))
			{
				// Zero is accepted. "-1" fails here, and "2.5" fails the integer parse.
				if (output < 0)
				{
					error = "Input must be greater than or equal to 0";
				}
			}
			else
			{
				error = "Value entered is not a number";
			}

			if (displayMessageBox && !string.IsNullOrEmpty(error))
			{
				MessageBox.Show(error);
			}

			return error;
		}

		/// <summary>
		/// Validates the offset.
		/// </summary>
		/// <param name="input">The input string.</param>
		/// <param name="displayMessageBox">if set to <c>true</c> [display message box].</param>
		/// <returns></returns>
		string ValidateOffset(string input, bool displayMessageBox)
		{
			string error = string.Empty;
			double output;
			if (double.TryParse(input, out output))
			{
				if (output < 0.0)
				{
					error = "Input must be greater than or equal to 0";
				}
			}
			else
			{
				error = "Value entered is not a number";
			}

			if (displayMessageBox && !string.IsNullOrEmpty(error))
			{
				MessageBox.Show(error);
			}

			return error;
		}
		#endregion

		/// <summary>
		/// Called when [mouse up] event happens on plotcontrol. 
		/// In this case, using event to diff between "mouse over" vs "mouse down and up" </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		public void MouseUp(object sender, PropertyChangedEventArgs e)
		{
			// The same event carries other property changes. Only "MouseUp" selects a channel, so
			// hovering over a chart leaves the selection alone.
			if (e.PropertyName == "MouseUp")
			{
				string chartTitle = (sender as PlotContainerViewModel).ChartTitle;
				// Charts whose title is not a listed channel are ignored.
				if (ChannelList.Contains(chartTitle))
				{
					SelectedChannel = chartTitle;
				}
			}
		}

		#region notify event and function
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion
	}
}
