namespace FTM.Data
{
    /// <summary>
    /// A managed object of the host's data over its stored record.
    /// </summary>
    public abstract class BaseManaged23<T>
    {
        protected BaseManaged23(T record)
        {
            Record = record;
        }

        public T Record { get; }
    }
}
