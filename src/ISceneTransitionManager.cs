/// <summary>
/// Loads a scene by name; how the transition is carried out is left to implementations.
/// </summary>
public interface ISceneTransitionManager
{
    void LoadScene(string sceneName);
}
