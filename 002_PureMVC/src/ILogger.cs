/// <summary>
/// Receives one log message with its stack trace and Unity LogType.
/// </summary>
public interface ILogger
{
    void Log(string msg, string stack, UnityEngine.LogType type);
}
