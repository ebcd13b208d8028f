/*
 * Reports the state of one transfer task read from JSON: its id and group id, a TaskState, whether
 * it is a folder and whether it is an upload, and its total size. It also holds bytes completed
 * and sent, sub-task counts, time used, speed, and an error code with text. Box_file nests an
 * EntryBox under the key box_file. The constructor sets State to TaskState.StateNone, zeroes every
 * number and empties every string, leaving only Box_file null.
 */
using System.Runtime.Serialization;
namespace ServerHelper.Structs
{
    [DataContract]
    public class TaskInfo
    {
        public TaskInfo()
        {
            Task_Id = string.Empty;
            State = TaskState.StateNone;
            Is_Folder = false;
            Size = 0;
            Sub_Task_Count = 0;
            Is_Upload = false;
            Error_Code = 0;
            Error_info = string.Empty;
            Complete_Bytes = 0;
            Send_Bytes = 0;
            Used_Time = 0;
            Complete_Sub_Task_Count = 0;
            Speed = 0;
            Group_Id = string.Empty;
        }

        [DataMember(Name = "task_id")]
        public string Task_Id { get; set; }

        [DataMember(Name = "state")]
        public TaskState State { get; set; }

        [DataMember(Name = "is_folder")]
        public bool Is_Folder { get; set; }

        /// <summary>
        /// Size starts at zero, so a progress ratio such as Complete_Bytes / Size must check for
        /// zero first; with Size 200 and Complete_Bytes 50 the ratio is 0.25.
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "sub_task_count")]
        public int Sub_Task_Count { get; set; }

        [DataMember(Name = "is_upload")]
        public bool Is_Upload { get; set; }

        [DataMember(Name = "error_code")]
        public int Error_Code { get; set; }

        [DataMember(Name = "error_info")]
        public string Error_info { get; set; }

        [DataMember(Name = "complete_bytes")]
        public long Complete_Bytes { get; set; }

        [DataMember(Name = "send_bytes")]
        public long Send_Bytes { get; set; }

        [DataMember(Name = "used_time")]
        public int Used_Time { get; set; }

        /// <summary>
        /// Paired with Sub_Task_Count, so three of four sub-tasks done reads as 3 here and 4 there.
        /// </summary>
        [DataMember(Name = "complete_sub_task_count")]
        public int Complete_Sub_Task_Count { get; set; }

        [DataMember(Name = "speed")]
        public long Speed { get; set; }

        [DataMember(Name = "group_id")]
        public string Group_Id { get; set; }

        /// <summary>
        /// This is the one member the constructor leaves null, so check it before reading its
        /// fields.
        /// </summary>
        [DataMember(Name = "box_file")]
        public EntryBox Box_file { get; set; }
    }
}
