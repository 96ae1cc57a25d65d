using System.Globalization;
using System.Resources;

namespace FTM.Shared.Controls.Properties
{
	/// <summary>
	/// The library's own English strings, read from Resources.resx.
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("FTM.Shared.Controls.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string MediaCategoryHelpPath => ResourceManager.GetString(nameof(MediaCategoryHelpPath), Culture);

		internal static string MessageAddCategoryEnterName => ResourceManager.GetString(nameof(MessageAddCategoryEnterName), Culture);

		internal static string MessageAddCategoryExist => ResourceManager.GetString(nameof(MessageAddCategoryExist), Culture);

		internal static string SummaryCategoryName => ResourceManager.GetString(nameof(SummaryCategoryName), Culture);

		internal static string TaskCategoryHelpPath => ResourceManager.GetString(nameof(TaskCategoryHelpPath), Culture);

		internal static string TitleAlertDelecteCategory => ResourceManager.GetString(nameof(TitleAlertDelecteCategory), Culture);

		internal static string TitleWindowAddCategory => ResourceManager.GetString(nameof(TitleWindowAddCategory), Culture);

		internal static string TitleWindowRenameCategory => ResourceManager.GetString(nameof(TitleWindowRenameCategory), Culture);
	}
}
