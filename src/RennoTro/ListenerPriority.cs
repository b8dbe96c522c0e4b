// Layers for ListenerManager.AddListener: lower layers receive events first (the default layer is 5).
namespace RennoTro
{
    public static class ListenerPriority
    {
        public const int WORLD = 1;
    }
}
