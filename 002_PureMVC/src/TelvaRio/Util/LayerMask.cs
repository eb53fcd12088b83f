/*
 * Single-bit layer masks, e.g. Character is 1 << 8 = 256, combinable with bitwise OR.
 */
using UnityEngine;
using LitJson;

namespace TelvaRio.Util
{
    public enum LayerMask
    {
        Default = 1,
        Terrain = 1 << 9,
        Character = 1 << 8,

        Monster = 1 << 11,
        Npc = 1 << 12,

        Trap = 1 << 17
    }
    
}
