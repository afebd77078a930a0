/// <summary>
/// A queued message box: its text and what runs when OK is clicked.
/// </summary>
public struct MessageBoxStruct
{
	public string message;
	public System.Action callback;
}
