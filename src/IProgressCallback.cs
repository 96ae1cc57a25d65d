namespace FTM.Shared.Controls
{
    /// <summary>
    /// Progress reporting that work running behind a progress dialog uses: ProgressDialog and
    /// ProgressThreadDialog both implement it.
    /// </summary>
    public interface IProgressCallback
    {
        void SetRange(int minimum, int maximum);

        void SetText(int textLabel, string text);

        void SetText(string name, string text);

        void SetPosition(int val);

        void PerformStep();

        void StepTo(int val);

        void Increment(int val);

        bool IsCancelling { get; set; }
    }
}
