/*
 * An objective with no behaviour: SetUp does nothing, and Update reports an empty progress string.
 */
using UnityEngine;

public class GetItemCondition : BaseCondition {
    public BaseItem item;

    public GetItemCondition(Condition condition) : base(condition) {

    }

    public override void SetUp(BaseEvent baseEvent) {
    }

    public override string Update() {
        return string.Empty;
    }
}
