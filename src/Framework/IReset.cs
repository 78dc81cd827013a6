namespace ElneRo
{
    /// <summary>
    /// An object that PoolManager (and boards) put back to its first state before reuse.
    /// </summary>
    public interface IReset
    {
        void Reset();
    }
}
