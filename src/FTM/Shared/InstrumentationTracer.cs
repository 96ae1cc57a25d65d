using System.Diagnostics;

namespace FTM.Shared
{
    /// <summary>
    /// Writes usage trace events to the "Instrumentation" trace source.
    /// </summary>
    public static class InstrumentationTracer
    {
        private static readonly TraceSource Source = new TraceSource("Instrumentation", SourceLevels.Information);

        public static void TraceEvent(TraceEventType eventType, int id, string message)
        {
            Source.TraceEvent(eventType, id, message);
        }
    }

    /// <summary>
    /// The areas that usage events are counted under.
    /// </summary>
    public enum EventId
    {
        ExportToRelatedFamilyTreesProgram = 1,
        PictureManage,
        SourceManage,
        GenericTaggingNav,
    }
}
