/// <summary>
/// Contract for legacy forge logic: switching and checking characters by name, and forging.
/// </summary>
public interface ILegacyForgeUIController
{
    void UpdateCharacter(Player player);
    void SwitchCharacter(string name);
    void ForgeStat();
    bool CheckCharacter(string name);
    bool CheckCurrentCharacter(string name);
}
