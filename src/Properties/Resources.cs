/*
 * Reads the library's English strings by name. One ResourceManager over this assembly's
 * "FTM.Shared.Controls.Properties.Resources" resources is made on first use and kept. Each string
 * property then asks it for the entry named like the property, in the culture held by Culture.
 */
using System.Globalization;
using System.Resources;

namespace FTM.Shared.Controls.Properties
{
    /// <summary>
    /// The library's own English strings, read from Resources.resx.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Stays null until the first read of ResourceManager creates it; later reads return the
        /// same instance.
        /// </summary>
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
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

        /// <summary>
        /// While null, GetString uses the calling thread's CurrentUICulture. Every property looks
        /// its string up anew, so setting Culture changes all later reads.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// The key is the property's own name through nameof, so renaming a property changes the
        /// entry it reads; an entry missing from the resources reads as null.
        /// </summary>
        public static string MediaCategoryHelpPath => ResourceManager.GetString(nameof(MediaCategoryHelpPath), Culture);

        public static string MessageAddCategoryEnterName => ResourceManager.GetString(nameof(MessageAddCategoryEnterName), Culture);

        public static string MessageAddCategoryExist => ResourceManager.GetString(nameof(MessageAddCategoryExist), Culture);

        public static string SummaryCategoryName => ResourceManager.GetString(nameof(SummaryCategoryName), Culture);

        public static string TaskCategoryHelpPath => ResourceManager.GetString(nameof(TaskCategoryHelpPath), Culture);

        public static string TitleAlertDelecteCategory => ResourceManager.GetString(nameof(TitleAlertDelecteCategory), Culture);

        public static string TitleWindowAddCategory => ResourceManager.GetString(nameof(TitleWindowAddCategory), Culture);

        public static string TitleWindowRenameCategory => ResourceManager.GetString(nameof(TitleWindowRenameCategory), Culture);
    }
}
