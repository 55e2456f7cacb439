    /// <summary>
    /// Three view synchronization modes; Off is 0 and the default.
    /// </summary>
    public enum ViewSynchronization
    {
        Off, ReliableDeltaCompressed, Unreliable
    }
