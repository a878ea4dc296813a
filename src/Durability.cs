/// <summary>
/// A stat with no behaviour beyond BaseStat's initial and current values.
/// </summary>
public class Durability : BaseStat {

    public Durability() {

    }


}
