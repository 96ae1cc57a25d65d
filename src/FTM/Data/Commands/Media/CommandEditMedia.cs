using System;
using System.Collections.Generic;
using FTM.Shared;

namespace FTM.Data.Commands.Media
{
    /// <summary>
    /// Brackets one edit of media items, keeping what it is given. Nothing in this library undoes it.
    /// </summary>
    public class CommandEditMedia : IDisposable
    {
        public IList<IMedia> Media { get; internal set; }

        public IMediaContainer Container { get; internal set; }

        public bool SaveMedia { get; internal set; }

        public bool SaveCategories { get; internal set; }

        public void Dispose()
        {
        }
    }
}
