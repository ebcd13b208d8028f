namespace CommonHelper
{
    /// <summary>
    /// 公有云 私有云 自定义云
    /// </summary>
    public enum OutlookType
    {
        /// <summary>
        /// Values are explicit so stored or passed numbers keep their meaning.
        /// </summary>
        PublicCloud = 0,
        PrivateCloud = 1,
        CustomizeCloud = 2,
        ShareOut = 3
    }
}
