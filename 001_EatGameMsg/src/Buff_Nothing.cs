/// <summary>
/// A Buff subclass that adds nothing, keeping all inherited behaviour unchanged.
/// </summary>
internal class Buff_Nothing : Buff
{
}
