/*
 * Wraps another long-based progress listener so that consecutive stages can report into one
 * running total. UpdateCompleted snapshots the inner listener's current Completed as an offset.
 * Values later set on Completed and Total are shifted by that offset, while reads pass straight
 * through to the inner listener.
 */
namespace Norsavex.ComponentModel {
    public class ComplexProgressListener : IProgressListener<long> {
        private readonly IProgressListener<long> listener;
        private long completed;

        public ComplexProgressListener(IProgressListener<long> listener) {
            this.listener = listener;
        }

        public void UpdateCompleted() {
            // Reads through the getter, which returns the inner value that already includes the
            // offset, so calling this twice in a row changes nothing.
            this.completed = this.Completed;
        }

        #region IProgressListener Membri di

        public bool IsCanceled {
            get {
                return this.listener.IsCanceled;
            }
        }

        public long Completed {
            get {
                return this.listener.Completed;
            }
            set {
                // Example: after a stage reaches 100 and UpdateCompleted is called, setting
                // Completed to 30 stores 130 in the inner listener.
                this.listener.Completed = value + this.completed;
            }
        }

        public long Total {
            get {
                return this.listener.Total;
            }
            set {
                // Total is shifted the same way, so the inner total also counts the earlier
                // stages.
                this.listener.Total = value + this.completed;
            }
        }

        public string Title {
            get {
                return this.listener.Title;
            }
            set {
                this.listener.Title = value;
            }
        }

        public string Caption {
            get {
                return this.listener.Caption;
            }
            set {
                this.listener.Caption = value;
            }
        }

        public string Message {
            get {
                return this.listener.Message;
            }
            set {
                this.listener.Message = value;
            }
        }
        #endregion
    }
}
