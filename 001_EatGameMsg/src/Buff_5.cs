/// <summary>
/// Buff type 5 of the buff config: the base Buff's flags and effect, nothing of its own.
/// </summary>
public class Buff_5 : Buff
{
}
