namespace FTM.Shared.Controls
{
    /// <summary>
    /// The progress change that ProgressThreadDialog.Update applies.
    /// </summary>
    public enum ProgressUpdateType
    {
        SetMinimum,
        SetMaximum,
        SetText,
        SetStep,
        PerformStep,
        StepTo,
        Increment,
    }
}
