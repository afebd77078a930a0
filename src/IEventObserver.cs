/// <summary>
/// Hears every event that EventTracker is given, with its single increment.
/// </summary>
public interface IEventObserver
{
	void ReceiveEvent(string eventName, float eventValue);
}
