/// <summary>
/// Holds the entity to interact with, cast from the first extra constructor parameter rather than
/// from target, and exposes it read-only. Its log writes nothing.
/// </summary>
public class InteractWithAction : BaseAction {
    protected BaseEntity interactableEntity;
    public InteractWithAction(Character source = null, BaseEntity target = null, params object[] actionParameters) : base(
        source, target, actionParameters)

    {

        interactableEntity = (BaseEntity) actionParameters[0];
    }

    public BaseEntity InteractableEntity
    {
        get { return interactableEntity; }
    }

    public override void ActionLog()
    {
    }
}
