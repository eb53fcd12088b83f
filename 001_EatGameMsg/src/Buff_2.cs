/// <summary>
/// 冲刺Buff: ends with the sprint; RealDestroyMyself ends it at once.
/// </summary>
public class Buff_2 : Buff
{
    public void RealDestroyMyself()
    {
        base.DestroyMyself();
    }
}
