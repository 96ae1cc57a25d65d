using System.Collections.ObjectModel;

namespace FTM.Shared
{
    /// <summary>
    /// The application's observable collection.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }
}
