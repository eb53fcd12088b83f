/// <summary>
/// 阵营
/// </summary>
public enum eCamp
{
    None,
    Left,
    Right,
}
