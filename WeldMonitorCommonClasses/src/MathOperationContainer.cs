/*
 * Describes one math operation by type, numeric ID, parameter, name and description, and may also
 * hold the delegate that performs it. The delegate constructors store the delegate directly. The
 * string constructor and the static parser rebuild only the descriptive fields, so their delegate
 * is null and the Get*Function methods fetch it from MathOperationFactory by FunctionID.
 * SerializeToString and both parsers share one slash-separated layout of five fields.
 */
using System;

namespace WeldMonitorCommonClasses
{
	public class MathOperationContainer : ISerializableToString
	{
		public enum OperationType
		{
			/// <summary>
			/// These integer values are what SerializeToString writes and the parsers cast back.
			/// </summary>
			MATHOPONLISTOFSAMPLES=1,
			MATHOPONSINGLESAMPLE=2,
		}

		/// <summary>
		/// A delegate constructor sets just the field matching its kind; both stay null in an
		/// instance built from text.
		/// </summary>
		private MathOperationDelegate.MathOpOnSingleSample _singleOpFunction;
		private MathOperationDelegate.MathOpOnListOfSamples _multiOpFunction;

		private MathOperationContainer()
		{
		}

		public MathOperationContainer(MathOperationDelegate.MathOpOnSingleSample singleOpFunction, int functionID,double functionParameter, string functionName, string functionDescription)
		{
			_singleOpFunction = singleOpFunction;
			FunctionType = OperationType.MATHOPONSINGLESAMPLE;
			FunctionID = functionID;
			FunctionParameter = functionParameter;
			FunctionName = functionName;
			FunctionDescription = functionDescription;
		}

		public MathOperationContainer(MathOperationDelegate.MathOpOnListOfSamples multiOpFunction, int functionID, double functionParameter, string functionName, string functionDescription)
		{
			_multiOpFunction = multiOpFunction;
			FunctionType = OperationType.MATHOPONLISTOFSAMPLES;
			FunctionID = functionID;
			FunctionParameter = functionParameter;
			FunctionName = functionName;
			FunctionDescription = functionDescription;
		}

		/// <summary>
		/// Parses into a temporary instance and copies its five properties; no delegate is
		/// restored.
		/// </summary>
		public MathOperationContainer(string serializedOperationContainer)
		{
			MathOperationContainer mathOpContainer;

			mathOpContainer = DeSerializeFromStringStatic(serializedOperationContainer);
			FunctionName = mathOpContainer.FunctionName;
			FunctionID = mathOpContainer.FunctionID;
			FunctionParameter = mathOpContainer.FunctionParameter;
			FunctionType = mathOpContainer.FunctionType;
			FunctionDescription = mathOpContainer.FunctionDescription;
		}

		public OperationType FunctionType { get; set; }

		public int FunctionID { get; set; }

		/// <summary>
		/// The lookup uses FunctionID alone, and the factory numbers each of its two maps from 1,
		/// so callers should pick the getter that matches FunctionType; an ID missing from the map
		/// throws.
		/// </summary>
		public MathOperationDelegate.MathOpOnSingleSample GetSingleSampleFunction(MathOperationFactory mathOpFactory)
		{
			if (_singleOpFunction != null)
				return _singleOpFunction;

			MathOperationDelegate.MathOpOnSingleSample singleOp;

			if (!mathOpFactory.GetSingleOpFunction(FunctionID, out singleOp))
				throw new Exception("GetSingleSampleFunction(), function ID [" + FunctionID + "] doesn't correspond to a known function");

			return singleOp;
		}

		public MathOperationDelegate.MathOpOnListOfSamples GetMultiSampleFunction(MathOperationFactory mathOpFactory)
		{
			if (_multiOpFunction != null)
				return _multiOpFunction;

			MathOperationDelegate.MathOpOnListOfSamples multiOp;

			if (!mathOpFactory.GetMultiSampleFunction(FunctionID, out multiOp))
				throw new Exception("GetMultiSampleFunction(), function ID [" + FunctionID + "] doesn't correspond to a known function");

			return multiOp;
		}

		


		public string FunctionName { get; set; }

		public double FunctionParameter { get; set; }

		public string FunctionDescription { get; set; }

		public string SerializeToString()
		{

			// make sure delimiter can't occur in normal field values. 
			char delimiter = '/';

			// Layout is type/ID/parameter/name/description, so a single-sample container with ID
			// 1, parameter 0.5 and name Smooth starts "2/1/0.5/Smooth/". The "R" format keeps the
			// double's value through the round trip. A '/' inside the name or description adds
			// fields, and the parsers take only the fifth as the description.
			return (((int)FunctionType).ToString() + delimiter +
					FunctionID.ToString() + delimiter +
					FunctionParameter.ToString("R") + delimiter +
					FunctionName.ToString() + delimiter +
					FunctionDescription.ToString());
		}

		/// <summary>
		/// Overwrites this instance's descriptive properties but leaves its delegate fields as they
		/// were; fewer than five fields, or a non-numeric value in the first three, throws.
		/// </summary>
		public void DeSerializeFromString(string text)
		{
			char[] delimiter = { '/' };

			string[] parsedParms = text.Split(delimiter);

			var idx = 0;

			FunctionType = (OperationType) int.Parse(parsedParms[idx++]);
			FunctionID = int.Parse(parsedParms[idx++]);
			FunctionParameter = double.Parse(parsedParms[idx++]);
			FunctionName = parsedParms[idx++];
			FunctionDescription = parsedParms[idx];
		}

		public static MathOperationContainer DeSerializeFromStringStatic(string text)
		{
			MathOperationContainer me = new MathOperationContainer();

			char[] delimiter = { '/' };

			string[] parsedParms = text.Split(delimiter);

			var idx = 0;

			me.FunctionType = (OperationType) int.Parse(parsedParms[idx++]);
			me.FunctionID = int.Parse(parsedParms[idx++]);
			me.FunctionParameter = double.Parse(parsedParms[idx++]);
			me.FunctionName = parsedParms[idx++];
			me.FunctionDescription = parsedParms[idx];

			return me;
		}
	}
}
