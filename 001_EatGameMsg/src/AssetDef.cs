/*
 * Keeps one table from short resource category keys to folder paths. The constructor fills it
 * once, and GetResName hands out the whole table.
 */
using PureSingle;
using System.Collections.Generic;

public class AssetDef : PureSingleton<AssetDef>
{
    private Dictionary<string, string> m_ResName = new Dictionary<string, string>();
    public AssetDef()
    {
        this.m_ResName.Add("Charactor", "Model/Charactor/Prefab");
        this.m_ResName.Add("Item", "Model/Item/Prefab");
        this.m_ResName.Add("Scenes", "Model/Scenes/Prefab");
        this.m_ResName.Add("Worship", "Model/Worship/Prefab");
        this.m_ResName.Add("Fashion", "Model/Fashion/Prefab");
        this.m_ResName.Add("Buffer", "Buffer/Prefab");
        this.m_ResName.Add("Config", "Config");
        this.m_ResName.Add("Effect", "Effect/Prefab");
        this.m_ResName.Add("Sounds", "Sounds");
        this.m_ResName.Add("UIPrefab", "UIPrefab");
        this.m_ResName.Add("PackInTex", "Textures/PackIn");
    }

    /// <summary>
    /// Returns the dictionary held in the field, not a copy, so any change a caller makes is seen
    /// by every later caller.
    /// </summary>
    public Dictionary<string, string> GetResName()
    {
        return this.m_ResName;
    }
}
