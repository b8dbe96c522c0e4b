// TomInGameMode: the game-mode numbers the game-start request carries (PlayerData.Gamemode as int).
public static class TomInGameMode
{
    public const int STORY = 0;
    public const int TIMEATTACK = 1;
}
