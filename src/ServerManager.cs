// Holder of the one CustomNetwork through which Server_PlayerDataStream talks to the game server.
public static class ServerManager
{
    public static CustomNetwork Network = new CustomNetwork();
}
