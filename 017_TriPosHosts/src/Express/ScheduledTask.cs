namespace TriPos.Hosts.Express
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Shared.Extensions;

    /// <summary>
    /// Scheduled task (period) information.
    /// </summary>
    public class ScheduledTask
    {
        /// <summary>
        /// Indicates the duration of the scheduled task.
        /// </summary>
        public string RunCycles { get; set; }

        /// <summary>
        /// Indicates how often this scheduled task will run.
        /// </summary>
        [XmlIgnore]
        public ScheduledTaskRunFrequency? RunFrequency { get; set; }

        /// <summary>
        /// Date when the scheduled task will run the first time.
        /// </summary>
        public string RunStartDate { get; set; }

        /// <summary>
        /// Date when the scheduled task will run the first time.
        /// </summary>
        [XmlIgnore]
        public DateTime RunStartDateEx
        {
            // A missing or malformed RunStartDate yields default(DateTime) instead of throwing,
            // because every exception is swallowed.
            get
            {
                try { return RunStartDate.DateTimeFromYYYYMMDD(); }
                catch { }
                return default(DateTime);
            }
            // Setting this overwrites the raw RunStartDate string with the yyyyMMdd form produced
            // by ToYYYYMMDD.
            set
            {
                RunStartDate = value.ToYYYYMMDD();
            }
        }

        /// <summary>
        /// Indicates whether the scheduled task should run until it is scheduled to stop.
        /// </summary>
        [XmlIgnore]
        public BooleanType? RunUntilCancelFlag { get; set; }

        /// <summary>
        /// Value assigned by Express for the scheduled task group (only available if ScheduleTask.ScheduledTaskGroupAction = Assign).
        /// </summary>
        [XmlElement(ElementName = "ScheduledTaskGroupID")]
        public string ScheduledTaskGroupId { get; set; }

        /// <summary>
        /// Value assigned to the scheduled task by Express (only available if ScheduleTask.ScheduledTaskAction = Assign).
        /// </summary>
        [XmlElement(ElementName = "ScheduledTaskID")]
        public string ScheduledTaskId { get; set; }

        /// <summary>
        /// Name assigned to the scheduled task.
        /// </summary>
        public string ScheduledTaskName { get; set; }

        /// <summary>
        /// Reference number assigned to the scheduled task by the merchant.
        /// </summary>
        public string ScheduledTaskReferenceNumber { get; set; }

        /// <summary>
        /// Value assigned to the scheduled task run by Express.
        /// </summary>
        [XmlElement(ElementName = "ScheduledTaskRunLogID")]
        public string ScheduledTaskRunLogId { get; set; }

        /// <summary>
        /// Status of the scheduled task.
        /// </summary>
        [XmlIgnore]
        public ScheduledTaskStatus? ScheduledTaskStatus { get; set; }

        /// <summary>
        /// Indicates how often this scheduled task will run.
        /// </summary>
        [XmlElement(ElementName = "RunFrequency")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntRunFrequency
        {
            // This maps the nullable RunFrequency to its numeric wire code. Int32.MinValue means
            // unset, and with DefaultValue it keeps the element out of the XML.
            get 
            { return RunFrequency.HasValue ? (int)RunFrequency.Value : Int32.MinValue; }
            // An incoming Int32.MinValue clears RunFrequency. Any other value is cast unchecked,
            // so undefined codes are accepted.
            set
            { if (value == Int32.MinValue) RunFrequency = null; else RunFrequency = (ScheduledTaskRunFrequency)value; }
        }

        /// <summary>
        /// Indicates whether the scheduled task should run until it is scheduled to stop.
        /// </summary>
        [XmlElement(ElementName = "RunUntilCancelFlag")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntRunUntilCancelFlag
        {
            // This follows the same Int32.MinValue sentinel rule as the other enum bridges, here
            // for RunUntilCancelFlag.
            get 
            { return RunUntilCancelFlag.HasValue ? (int)RunUntilCancelFlag.Value : Int32.MinValue; }
            // This casts to BooleanType without a range check.
            set
            { if (value == Int32.MinValue) RunUntilCancelFlag = null; else RunUntilCancelFlag = (BooleanType)value; }
        }

        /// <summary>
        /// Status of the scheduled task.
        /// </summary>
        [XmlElement(ElementName = "ScheduledTaskStatus")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntScheduledTaskStatus
        {
            // This follows the same Int32.MinValue sentinel rule, so a null ScheduledTaskStatus is
            // left out of the XML.
            get 
            { return ScheduledTaskStatus.HasValue ? (int)ScheduledTaskStatus.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) ScheduledTaskStatus = null; else ScheduledTaskStatus = (ScheduledTaskStatus)value; }
        }
    }
}
