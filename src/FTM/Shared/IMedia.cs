using System.Collections.Generic;

namespace FTM.Shared
{
    /// <summary>
    /// A media item (picture, document...) of the host's family tree.
    /// </summary>
    public interface IMedia
    {
        int ID { get; }

        /// <summary>
        /// The names of the media categories the item is in; callers change the list in place.
        /// </summary>
        IList<string> Categories { get; }

        string Caption { get; }

        string Filename { get; }
    }

    /// <summary>
    /// A record that holds media, such as a person's media list.
    /// </summary>
    public interface IMediaContainer
    {
    }
}
