/// <summary>
/// Buff配置: who a skill's buff goes to (buffTargetType1/2 of the skill config).
/// </summary>
public class BuffConfig
{
    public enum eBuffTargetType
    {
        Self = 0,
        Team = 1,
        Monster = 2,
    }
}
