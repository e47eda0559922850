namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分资源的落地方式
    /// </summary>
    public enum MarkTypeEnum
    {
        /// <summary>
        /// 每次评分前写入，评分后删除
        /// </summary>
        JustWriteLocal = 0,

        /// <summary>
        /// 初始化时写入一次
        /// </summary>
        WriteLocalOnInit = 1
    }
}
