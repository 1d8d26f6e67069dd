/*
 * Ties a plot's identifier and order to its container view model, and disposes that view model
 * once when the PlotInfo itself is disposed.
 */
using System;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorCommonClasses.Model
{
	public class PlotInfo : IDisposable
	{
		private bool disposed = false;

		public string PlotID { get; set; }
		public int PlotOrder { get; set; }
		public PlotContainerViewModel PlotContainerVM { get; set; }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);           
		}


		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
                    PlotContainerVM?.Dispose();
					PlotContainerVM = null;
					disposed = true;                     
				}
			}
		}
	}
}
