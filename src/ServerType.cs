// Short names for GamePath.EnumServerType values.
public static class ServerType
{
    public const GamePath.EnumServerType Dev = GamePath.EnumServerType.Dev;
}
