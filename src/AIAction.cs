// AIAction: base of the object AIs (buses, flying items, magnetized items, poison) that run as IGOActions.
using Tangent.Game;

public abstract class AIAction : IGOAction
{
}
