/// <summary>
/// Contract for objects that report through a bool whether they were clicked.
/// </summary>
public interface IClickable
{
    bool CheckClick();
}
