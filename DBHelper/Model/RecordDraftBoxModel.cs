/*
 * Holds one flag, the draft-box prompt on closing, which is off by default, with ID defaulting to
 * 1.
 */
namespace DBHelper.Model
{
    /// <summary>
    /// 记录草稿箱的Model
    /// </summary>
    public class RecordDraftBoxModel
    {
        public RecordDraftBoxModel()
        {
            ID = 1;
            IsTipDraftBox = false;
        }
        public int ID { get; set; }
        /// <summary>
        /// 关闭窗口是否提示草稿箱
        /// </summary>
        public bool IsTipDraftBox { get; set; }
    }
}
