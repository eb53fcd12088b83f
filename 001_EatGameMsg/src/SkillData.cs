/// <summary>
/// Per-skill record of id, bullet prefab name and last use time, which starts at -100.
/// </summary>
public class SkillData
{
    public float m_fLastUseTime = -100f;
    public int m_nSkillId;
    public string m_NewBulletPrefab;
}
