/// <summary>
/// Contract for the legacy forge window: data exchange, buttons, closing, scene changes and
/// controller access.
/// </summary>
public interface ILegacyForgeUI
{
    void SetData(params object[] args);
    void GetData(string name, int index);
    ILegacyForgeUIController GetController();
    void CloseWindow();
    void SetButtons(string[] names, string[] count);
	void OnSceneChange();
}
