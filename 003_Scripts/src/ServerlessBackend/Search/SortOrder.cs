/*
 * Selects ascending or descending sort order; Ascending is the zero default.
 */
namespace ServerlessBackend.Search
{
	public enum SortOrder {
		Ascending,
		Descending
	}
}
