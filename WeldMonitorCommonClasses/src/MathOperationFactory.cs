/*
 * Keeps a registry of the available math operations, keyed by numeric ID, in two static
 * dictionaries that all instances share: one for operations on a single sample and one for
 * operations on a list of samples. The first constructor call fills them. Later lookups return
 * either the descriptive container or the delegate it holds.
 */
using System.Collections.Generic;

namespace WeldMonitorCommonClasses
{
	public class MathOperationFactory
	{
		private static Dictionary<int, MathOperationContainer> _mapOfSingleSampleFunctions = new Dictionary<int, MathOperationContainer>();
		private static Dictionary<int, MathOperationContainer> _mapOfMultiSampleFunctions = new Dictionary<int, MathOperationContainer>();

		public MathOperationFactory()
		{
			// Filling only an empty map keeps later constructions from calling Add again with
			// existing keys, which Dictionary would reject with an exception.
			if (_mapOfSingleSampleFunctions.Count == 0)
				InitializeMapOfSingleSampleFunctions();
			if (_mapOfMultiSampleFunctions.Count == 0)
				InitializeMapOfMultiSampleFunctions();
		}

		/// <summary>
		/// Matches the single-sample delegate signature; it returns true, leaves result untouched,
		/// and neither map registers it.
		/// </summary>
		public static bool MathOpTest(SamplesContainer sampleObj, double parm, ref SamplesContainer result)
		{
			return true;
		}

		private void InitializeMapOfSingleSampleFunctions()
		{
			int mathFuncID = 1;

			MathOperationContainer mathOpContainer = new MathOperationContainer(MathOperationsOnSamples.Smooth, mathFuncID, 0.0, "Smooth", "Smooth samples. Parameter values 0.0=no smoothing ");

			_mapOfSingleSampleFunctions.Add(mathFuncID++, mathOpContainer);

		}

		private void InitializeMapOfMultiSampleFunctions()
		{
			// Each container is built with the current ID before Add post-increments it, so Max,
			// Min and Avg get IDs 1, 2 and 3, and every key equals its container's FunctionID.
			int mathFuncID = 1;

			MathOperationContainer mathOpContainer = new MathOperationContainer(MathOperationsOnSamples.GetMax, mathFuncID, 0.0, "Max", "Get maximum of samples. ");

			_mapOfMultiSampleFunctions.Add(mathFuncID++, mathOpContainer);

			mathOpContainer = new MathOperationContainer(MathOperationsOnSamples.GetMin, mathFuncID, 0.0, "Min", "Get minimum of samples. ");

			_mapOfMultiSampleFunctions.Add(mathFuncID++, mathOpContainer);

			mathOpContainer = new MathOperationContainer(MathOperationsOnSamples.GetAvg, mathFuncID, 0.0, "Avg", "Get average of samples. ");

			_mapOfMultiSampleFunctions.Add(mathFuncID++, mathOpContainer);

		}

		/// <summary>
		///  Returns the single-sample math op container corresponding to passed in 'functionID'.  This is
		///  the public interface used to obtain the math op container.  The math op container contains
		///  user understandable descriptions.  GetSingleOpFunction returns the equivalent math operator
		///  but does not provide a user-understandable description.
		/// </summary>
		public bool GetSingleOpFunctionContainer(int functionID, out MathOperationContainer mathOpContainer)
		{
			// On a miss TryGetValue sets the out container to null and false is returned.
			bool success = false;

			if (_mapOfSingleSampleFunctions.TryGetValue(functionID, out mathOpContainer))
			{
				success = true;
			}
			return success;
		}

		public bool GetSingleOpFunction(int functionID, out MathOperationDelegate.MathOpOnSingleSample mathOp)
		{
			bool success = false;
			mathOp = null;

			MathOperationContainer mathOpContainer;
			if (GetSingleOpFunctionContainer(functionID, out mathOpContainer))
			{
				success = true;
				// Registered containers were built with a delegate, so this returns it directly
				// rather than looking it up again.
				mathOp = mathOpContainer.GetSingleSampleFunction(this);
			}

			return success;
		}

		public bool GetMathOpOnListOfSamplesContainer(int functionID, out MathOperationContainer mathOpContainer)
		{
			bool success = false;

			if (_mapOfMultiSampleFunctions.TryGetValue(functionID, out mathOpContainer))
			{
				success = true;
			}
			return success;

			
		}

		public bool GetMultiSampleFunction(int functionID, out MathOperationDelegate.MathOpOnListOfSamples mathOp)
		{
			bool success = false;
			mathOp = null;

			MathOperationContainer mathOpContainer;

			if (GetMathOpOnListOfSamplesContainer(functionID, out mathOpContainer))
			{
				success = true;
				mathOp = mathOpContainer.GetMultiSampleFunction(this);
			}

			return success;
		}
	}
}
