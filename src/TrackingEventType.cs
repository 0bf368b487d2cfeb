/// <summary>Kind of a tracking record: a game event or a user attribute. EVENT must stay 0 (TrackingEvent's default).</summary>
public enum TrackingEventType
{
	EVENT = 0,
	USER_ATTR = 1
}
