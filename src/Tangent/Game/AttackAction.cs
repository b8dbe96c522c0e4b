/*
 * An abstract base for attack actions that disables the action when it is destroyed.
 */
namespace Tangent.Game {
	public abstract class AttackAction : IGOAction {
	    public override void OnDestroy() {
	        Disable();
	    }
	}
}
