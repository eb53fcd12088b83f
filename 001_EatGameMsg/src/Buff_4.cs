/// <summary>
/// Buff type 4 of the buff config: the base Buff's flags and effect, nothing of its own.
/// </summary>
public class Buff_4 : Buff
{
}
