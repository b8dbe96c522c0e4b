// ATControllableObject: names of the animation states of controllable in-game items.
public static class ATControllableObject
{
    public enum eAniState
    {
        idle,
    }
}
