namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 素材文件数据
    /// </summary>
    public class FileData
    {
    }
}
