/*
 * Defines a base exception for the COGO routines that carries a fixed source label and can write
 * its message to the event log, plus three subclasses that only pass a message on.
 */
using System;

namespace GARDANIA

{
    /// <summary>
    /// Adds nothing to the base class, so callers tell the cases apart by type alone.
    /// </summary>
    public class COGOlinesParallel : COGOSystemException
    {
        public COGOlinesParallel(string Message)
            : base(Message)
        {

        }
    }

    public class COGOnoSolutionException : COGOSystemException
    {
        public COGOnoSolutionException(string Message)
            : base(Message)
        {

        }
    }

    public class COGOcentresCoincidentException : COGOSystemException
    {
        public COGOcentresCoincidentException(string Message):base(Message)
        {

        }
    }

    public class COGOSystemException : System.ApplicationException
    {
        private string appSourceValue;

        public COGOSystemException(string Message)
            : base(Message)
        {
            // Every instance, subclasses included, reports the same label through AppSource.
            appSourceValue = "COGO component";
        }

        internal void LogError()
        {
            // The using block disposes the event log handle once the entry is written, even if
            // writing throws.
            using (System.Diagnostics.EventLog e = new System.Diagnostics.EventLog())
            {
                e.Source = "COGO";
                e.WriteEntry(this.Message);
            }
        }

        public virtual string AppSource
        {
            get
            {
                return appSourceValue;
            }
        }
    }
}
