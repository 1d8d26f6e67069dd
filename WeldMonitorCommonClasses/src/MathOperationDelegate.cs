using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
	// defines function signatures for math functions that operate on a single sample or a list of samples
	public class MathOperationDelegate
	{
		/// <summary>
		/// Both signatures return true on success, take one numeric parameter whose meaning depends
		/// on the operation, and put the output in result.
		/// </summary>
		public delegate bool MathOpOnSingleSample(SamplesContainer sampleObj, double parm, ref SamplesContainer result);
		public delegate bool MathOpOnListOfSamples(List<SamplesContainer> listOfSampleObj, double parm, ref SamplesContainer result);
	}
}
