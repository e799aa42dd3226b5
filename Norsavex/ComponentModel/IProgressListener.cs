/*
 * Progress state of type TValue: completed and total amounts, title, caption and message texts,
 * and a read-only cancel flag.
 */
namespace Norsavex.ComponentModel
{
    public interface IProgressListener<TValue>
    {
        bool IsCanceled { get; }

        string Title { get; set; }

        string Caption { get; set; }

        string Message { get; set; }
        
        TValue Completed { get; set; }

        TValue Total { get; set; }
    }
}
