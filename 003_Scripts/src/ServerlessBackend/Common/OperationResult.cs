/*
 * Records success, result text and operation; the parameterless constructor leaves LastOp as NoOp.
 */
using System;

namespace ServerlessBackend.Common
{
	[Serializable]
	public class OperationResult {
		public bool Success;
		public string Result;
		public Operation LastOp;



		public OperationResult (Operation lastOp)
		{
			LastOp = lastOp;
		}

		public OperationResult ()
		{
		}
	}
}
