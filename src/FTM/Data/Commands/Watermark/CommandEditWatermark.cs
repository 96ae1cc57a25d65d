using System;
using FTM.Shared.Commands;

namespace FTM.Data.Commands.Watermark
{
    /// <summary>
    /// Brackets one change of a stored watermark, keeping what it is given. Nothing in this library
    /// undoes it.
    /// </summary>
    public class CommandEditWatermark : IDisposable
    {
        public CommandEditWatermark(CommandOwner owner, string watermarkName, CommandOperationType operation)
        {
            Owner = owner;
            WatermarkName = watermarkName;
            Operation = operation;
        }

        public CommandOwner Owner { get; }

        public string WatermarkName { get; }

        public CommandOperationType Operation { get; }

        public void Dispose()
        {
        }
    }
}
