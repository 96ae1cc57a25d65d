using System.Globalization;
using System.Resources;

namespace FTM.Shared
{
	/// <summary>
	/// The application's shared English strings, read from GlobalStrings.resx.
	/// </summary>
	public static class GlobalStrings
	{
		private static ResourceManager resourceManager;

		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("FTM.Shared.GlobalStrings", typeof(GlobalStrings).Assembly);
				}
				return resourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }

		public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);

		public static string ElapsedTime => ResourceManager.GetString(nameof(ElapsedTime), Culture);

		public static string ProgressBarElapsedTime => ResourceManager.GetString(nameof(ProgressBarElapsedTime), Culture);

		public static string ProgressBarEstimatedTime => ResourceManager.GetString(nameof(ProgressBarEstimatedTime), Culture);
	}
}
