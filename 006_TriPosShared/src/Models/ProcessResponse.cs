/*
 * Shared base for process results: it collects errors and log lines during one operation so a
 * caller can check HasErrors and then read the errors as text with ListErrors. Both lists start
 * out empty and can be replaced as a whole through their setters.
 */
using System;
using System.Collections.Generic;
using System.Text;
 

namespace TriPos.Shared.Models
{
    public abstract class ProcessResponse
    {
        List<ProcessResponseError> errors = new List<ProcessResponseError>();

        public List<ProcessResponseError> Errors
        {
            get
            {
                return errors;
            }

            set
            {
                errors = value;
            }
        }

        /// <summary>
        /// True as soon as the list currently held by Errors has at least one entry, whether it was
        /// added through AddError or put in directly.
        /// </summary>
        public bool HasErrors { get { return Errors.Count > 0; } }

        List<string> logs = new List<string>();
        public List<string> Logs
        {
            get
            {
                return logs;
            }

            set
            {
                logs = value;
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only description adds nothing, so a call such as AddError("
        /// ") leaves HasErrors unchanged.
        /// </summary>
        public virtual void AddError(string description, string errorCode = "")
        {
            if (!string.IsNullOrWhiteSpace(description))
            {
                this.Errors.Add(new ProcessResponseError(description, errorCode, string.Empty, null));
            }
        }

        /// <summary>
        /// Only a null exception is ignored; the description may be empty because the exception
        /// message and type are stored with the entry.
        /// </summary>
        public virtual void AddError(Exception exception, string description = "", string errorCode = "")
        {
            if (exception != null)
            {
                this.Errors.Add(new ProcessResponseError(description, errorCode, exception.Message, exception.GetType()));
            }
        }

        /// <summary>
        /// Each error's multi-line ToString is followed by a further line break, so entries are
        /// separated by a blank line; with no errors the result is an empty string.
        /// </summary>
        public virtual string ListErrors()
        {
            StringBuilder sb = new StringBuilder();

            if (HasErrors)
            {
                foreach (ProcessResponseError error in this.Errors)
                {
                    sb.AppendLine(error.ToString());
                }
            }

            return sb.ToString();
        }
    }
}
