namespace Common
{
    /// <summary>
    /// 日志：与 FilesOperation.Log 同一个类，在 Common 命名空间下的名字
    /// </summary>
    public class Log : FilesOperation.Log
    {
    }
}
