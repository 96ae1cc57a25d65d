using System.Collections.Generic;

namespace FTM.Shared
{
    /// <summary>
    /// A research task of the host's family tree.
    /// </summary>
    public interface ITask
    {
        int ID { get; }

        string Text { get; }

        /// <summary>
        /// The names of the location categories the task is in; callers change the list in place.
        /// </summary>
        IList<string> Categories { get; }
    }
}
