/*
 * Bins paired x and y samples from the first vector of three waveform providers onto a square grid
 * and averages the z samples that land in each cell. It writes the grid and the raw points as CSV
 * files under the Documents folder. SetInputs must wire the providers and LoadParameters must set
 * GridSize before DoAction runs, and each run overwrites both files.
 */
namespace Operations.Model
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using WeldMonitorCommonClasses.Model;

	internal class ThreeDDataSet : Operation
	{
		public bool SpecifyIdAtRuntime { get; set; } = true;

		public string WaveformId { get; set; } = "";

		public bool ReadFromKvp { get; set; } = false;

		public string KvpKey { get; set; } = "";

		private int GridSize = 0;

		public IWaveformProvider IDVPx { get; set; }

		public IWaveformProvider IDVPy { get; set; }

		public IWaveformProvider IDVPz { get; set; }

		public IWaveformProvider IDVPLaserPower { get; set; }

		public Dictionary<string, string> OperationParameters { get; set; }

		public override void DoAction()
		{
			try
			{
				int gridSizeX = GridSize;
				int gridSizeY = GridSize;
				List<DataVector> dvx = IDVPx.GetWaveforms();
				List<DataVector> dvy = IDVPy.GetWaveforms();
				List<DataVector> dvz = IDVPz.GetWaveforms();
				float xMin = dvx[0].Data.Min();
				float xMax = dvx[0].Data.Max();
				// Each axis is split into GridSize steps over its observed range, which gives
				// GridSize + 1 cells. On a flat axis the increment is 0, so 0/0 yields NaN;
				// Convert.ToInt32 then throws, and the catch logs it without writing any file.
				float xIncrement = (xMax - xMin) / gridSizeX;
				float yMin = dvy[0].Data.Min();
				float yMax = dvy[0].Data.Max();
				float yIncrement = (yMax - yMin) / gridSizeY;
				int wc = dvx[0].Data.Count();
				float[,] zData = new float[gridSizeX + 1, gridSizeY + 1];
				int[,] zCount = new int[gridSizeX + 1, gridSizeY + 1];
				// The loop runs over the x vector's length, so the y and z vectors need at least
				// as many points or indexing throws.
				for (int i = 0; i < wc; i++)
				{
					// Convert.ToInt32 rounds halves to even: with xMin 0, xMax 100 and GridSize
					// 10, x = 47 maps to cell 5 and x = 45 maps to cell 4.
					int xValue = Convert.ToInt32((dvx[0].Data[i] - xMin) / xIncrement);
					int yValue = Convert.ToInt32((dvy[0].Data[i] - yMin) / yIncrement);
					if (xValue >= 0 && xValue <= gridSizeX)
					{
						if (yValue < 0 || yValue > gridSizeY)
						{
							//Out of range.  Skip this point.
							continue;
						}
						zData[xValue, yValue] += dvz[0].Data[i];
						zCount[xValue, yValue] += 1;
					}
				}

				for (int xi = 0; xi < gridSizeX + 1; xi++)
				{
					for (int yi = 0; yi < gridSizeY + 1; yi++)
					{
						// A cell with one point already holds that value and an empty cell stays
						// 0, so only counts above 1 need dividing.
						if (zCount[xi, yi] > 1)
						{
							//z data calculated
							zData[xi, yi] /= zCount[xi, yi];
						}
					}
				}
				SaveData(zData, gridSizeX, gridSizeY);
				SaveRawData(dvx[0], dvy[0], dvz[0], xMin, yMin);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

		private void SaveData(float[,] zData, int gridSizeX, int gridSizeY)
		{
			// GetDirectoryName strips the base name so the Test Data folder gets created; ".csv"
			// is added when the writer opens.
			string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Projects", "Weld Monitor", "Test Data", "data");
			Directory.CreateDirectory(Path.GetDirectoryName(filename));

			using (StreamWriter writer = new StreamWriter(filename + ".csv"))
			{
				// The header row lists the y indexes after an empty corner cell, each later row
				// starts with its x index, and every value is followed by a comma.
				writer.Write(",");

				for (int yi = 0; yi <= gridSizeY; yi++)
				{
					writer.Write(yi.ToString() + ",");
				}
				writer.WriteLine();

				for (int xi = 0; xi <= gridSizeX; xi++)
				{
					writer.Write(xi.ToString() + ",");

					for (int yi = 0; yi <= gridSizeY; yi++)
					{
						double v = zData[xi, yi];
						writer.Write(v.ToString() + ",");
					}

					writer.WriteLine();
				}
			}
		}

		private void SaveRawData(DataVector dvx, DataVector dvy, DataVector dvz, double xMin, double yMin)
		{
			string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Projects", "Weld Monitor", "Test Data", "rawdata");
			Directory.CreateDirectory(Path.GetDirectoryName(filename));

			using (StreamWriter writer = new StreamWriter(filename + ".csv"))
			{
				for (int i = 0; i < dvx.Data.Length; i++)
				{
					// x and y are shifted so their minimum becomes 0 and then divided by 10000; z
					// is written unchanged.
					writer.WriteLine((((dvx.Data[i]-xMin)/10000).ToString() + "," + ((dvy.Data[i] - yMin) / 10000).ToString() + "," + dvz.Data[i].ToString()));
				}
			}
		}

		public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
		{
			// Exactly four inputs are required; otherwise a message is sent and the providers stay
			// unchanged. Ports 0 to 3 map to x, y, z and laser power. A missing port or an
			// unmatched guid throws here, and a provider that is not an IWaveformProvider becomes
			// null.
			if (f2.Inputs.Count != 4)
			{
				ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
			}
			else
			{
				Guid fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
				IDVPx = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
				fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 1).OperationGuid;
				IDVPy = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
				fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 2).OperationGuid;
				IDVPz = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
				fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 3).OperationGuid;
				IDVPLaserPower = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
			}
		}

		public override void LoadParameters(Dictionary<string, string> parameters)
		{
			// The GridSize key must be present; an unparsable value leaves GridSize at 0.
			int.TryParse(parameters["GridSize"], out int fgridSize);
			GridSize = fgridSize;
		}
	}
}
