namespace Norsavex.ComponentModel
{
    /// <summary>
    /// Receives the result of an operation when it completes.
    /// </summary>
    public delegate void OperationCompletedHandler<T>(OperationCompletedEventArgs<T> e);
}
