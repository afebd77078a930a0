/// <summary>
/// Calls return nothing, so callers get no signal when a transition finishes.
/// </summary>
public interface IScreenManager
{
    //no need for isOpen / isClosed because always present
    //except during transitions
    void ShowScreen();
    void HideScreen();
}
