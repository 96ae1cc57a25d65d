namespace TaldaTor.Shared.Data
{
	public static class RtfUtils
	{
		/// <summary>
		/// Whether the string is an RTF document rather than plain text.
		/// </summary>
		public static bool StringIsRtf(string text)
		{
			return text != null && text.TrimStart().StartsWith(@"{\rtf");
		}
	}
}
