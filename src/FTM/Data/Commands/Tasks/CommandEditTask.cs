using System;
using FTM.Shared;

namespace FTM.Data.Commands.Tasks
{
    /// <summary>
    /// Brackets one edit of a research task, kept with the task or with the person who owns it.
    /// Nothing in this library undoes it.
    /// </summary>
    public class CommandEditTask : IDisposable
    {
        public ITask Task { get; internal set; }

        public IPerson Owner { get; internal set; }

        public void Dispose()
        {
        }
    }
}
