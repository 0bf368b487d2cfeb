/// <summary>Something shown on a schedule (challenge events, store events).</summary>
public interface Schedulable
{
	GSSchedule schedule { get; set; }
}

/// <summary>Where now falls in a schedule's window.</summary>
public enum ScheduleState
{
	Future,
	PrePhase,
	MainPhase,
	PostPhase,
	Ended,
}
