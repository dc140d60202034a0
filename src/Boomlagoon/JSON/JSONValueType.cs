namespace Boomlagoon.JSON
{
	/// <summary>
	/// Enumerates the possible types of a JSONValue.
	/// </summary>
	public enum JSONValueType
	{
		/// <summary>
		/// Member order fixes the underlying integers; keep it if values are stored.
		/// </summary>
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}
}
