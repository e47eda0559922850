namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 文件操作类型；配置文件以整数给出
    /// </summary>
    public enum FileOperationType
    {
        /// <summary>
        /// 以评分 xml 评分的科目
        /// </summary>
        Common = 0,

        /// <summary>
        /// Photoshop，以评分 ini 评分
        /// </summary>
        PS = 1
    }
}
