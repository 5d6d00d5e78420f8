/*
 * Chooses online or offline operation, with Online as the zero default.
 */
namespace ServerlessBackend
{
	public enum Mode {
		Online,
		Offline
	}
}
