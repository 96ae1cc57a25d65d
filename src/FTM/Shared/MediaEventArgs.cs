using System;
using System.Collections.Generic;

namespace FTM.Shared
{
    /// <summary>
    /// Names the media items that changed.
    /// </summary>
    public class MediaEventArgs : EventArgs
    {
        public MediaEventArgs(List<IMedia> media)
        {
            Media = media;
        }

        public List<IMedia> Media { get; }
    }
}
