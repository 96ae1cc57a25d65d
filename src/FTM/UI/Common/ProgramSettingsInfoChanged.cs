using System;

namespace FTM.UI.Common
{
    /// <summary>
    /// Tells open views which program settings changed.
    /// </summary>
    public class ProgramSettingsInfoChanged
    {
        [Flags]
        public enum SettingsChanged
        {
            None = 0,
            DisplayColors = 1,
        }
    }
}
