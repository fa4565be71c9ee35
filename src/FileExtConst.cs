/// <summary>
/// 文件扩展名
/// </summary>
public class FileExtConst
{
    /// <summary>
    /// PNG
    /// </summary>
    public const string PNG = ".PNG";
    /// <summary>
    /// JPG
    /// </summary>
    public const string JPG = ".JPG";
}
