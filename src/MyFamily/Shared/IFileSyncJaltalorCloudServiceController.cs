namespace MyFamily.Shared
{
    /// <summary>
    /// The host's file synchronisation with the cloud, paused while files are being edited.
    /// </summary>
    public interface IFileSyncJaltalorCloudServiceController
    {
        void SuspendSync();

        void ResumeSync();
    }
}
