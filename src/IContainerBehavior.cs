/// <summary>
/// Contract for containers that save and load their own data.
/// </summary>
public interface IContainerBehavior
{
	void SaveData();
	void LoadData();
}
