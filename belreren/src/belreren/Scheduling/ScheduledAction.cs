/*
 * Scheduler outcomes; None is zero, the default, and means nothing is due.
 */
namespace belreren.Scheduling;

public enum ScheduledAction
{
	None,
	StartRecording,
	StopRecording
}
