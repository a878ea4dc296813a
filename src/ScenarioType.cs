/// <summary>
/// Scenario kinds with implicit values: NonLinear is 0, the default, and Linear is 1.
/// </summary>
public enum ScenarioType
{
    NonLinear,
    Linear
}
