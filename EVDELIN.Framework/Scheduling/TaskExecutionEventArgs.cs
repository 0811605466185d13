/*
 * Mutable record of one task run, passed to ITask.ExecuteTask: the context id, the last and next
 * run times, who ran it and when.
 */
using System;

namespace EVDELIN.Framework.Scheduling
{
    public class TaskExecutionEventArgs
    {
        private string contextId;
        private DateTime lastRun;
        private DateTime nextRun;
        private string executedBy;
        private DateTime executedDate;

        public TaskExecutionEventArgs(string enterpriseProgramId, DateTime lastRun, DateTime nextRun, string executedBy, DateTime executedDate)
        {
            // The enterpriseProgramId argument is what ContextId returns; no other field holds it.
            this.contextId = enterpriseProgramId;
            this.lastRun = lastRun;
            this.nextRun = nextRun;
            this.executedBy = executedBy;
            this.executedDate = executedDate;
        }

        /// <summary>
        /// Every property has a setter, so an executing task can change these values after
        /// construction.
        /// </summary>
        public DateTime LastRun
        {
            get { return lastRun; }
            set { lastRun = value; }
        }

        public DateTime NextRun
        {
            get { return nextRun; }
            set { nextRun = value; }
        }

        public string ExecutedBy
        {
            get { return executedBy; }
            set { executedBy = value; }
        }

        public DateTime ExecutedDate
        {
            get { return executedDate; }
            set { executedDate = value; }
        }

        public string ContextId
        {
            get { return contextId; }
            set { contextId = value; }
        }
    }
}
