// The log singleton that the UI builders create at start; the lines themselves go through CLog.
public class Log : RennoTro.MonoSingleton<Log>
{
}
