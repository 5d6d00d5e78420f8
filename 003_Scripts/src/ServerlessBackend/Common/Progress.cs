/*
 * Orders three stages: in progress, response received, then done.
 */
using System;

namespace ServerlessBackend.Common {
	[Serializable]
	public enum Progress {
		InProgress,
		ResponseReceived,
		Done
	}
}
