using System.Windows.Forms;

namespace FTM.Shared
{
    public static class HelpUtility
    {
        /// <summary>
        /// Opens the help file at the given topic.
        /// </summary>
        public static void ShowHelp(string helpFilePath, HelpNavigator navigator, string topic)
        {
            Help.ShowHelp(null, helpFilePath, navigator, topic);
        }
    }
}
