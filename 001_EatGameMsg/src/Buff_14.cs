/// <summary>
/// Buff type 14 of the buff config: the base Buff's flags and effect, nothing of its own.
/// </summary>
public class Buff_14 : Buff
{
}
