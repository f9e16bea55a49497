/*
 * Keeps one shared, in-memory list of timed recording start and stop entries. ScheduleRecording
 * adds them, and a polling caller uses CheckSchedules, which takes the earliest entry from
 * GetNextEntry, then removes and returns it once due. Entries can also be removed by operation id,
 * by action kind, or all at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace belreren.Scheduling;

public static class SchedulerService
{
	private static readonly List<ScheduleEntry> Schedules = new List<ScheduleEntry>();

	public static void ClearSchedules()
	{
		Schedules.Clear();
	}

	public static void ScheduleRecording(DateTime startRecording, DateTime? endRecording)
	{
		// Both entries share one id, so RemoveOperation(guid) deletes the start and stop together.
		Guid guid = Guid.NewGuid();
		Schedules.Add(new ScheduleEntry
		{
			OperationId = guid,
			Action = ScheduledAction.StartRecording,
			ActionTime = startRecording,
			StartAt = startRecording.ToString(CultureInfo.InvariantCulture)
		});
		if (endRecording.HasValue)
		{
			Schedules.Add(new ScheduleEntry
			{
				OperationId = guid,
				Action = ScheduledAction.StopRecording,
				ActionTime = endRecording.Value,
				StopAt = endRecording.Value.ToString(CultureInfo.InvariantCulture)
			});
		}
	}

	public static int RemoveOperation(Guid operationId)
	{
		return Schedules.RemoveAll((ScheduleEntry entry) => entry.OperationId == operationId);
	}

	public static int RemoveAction(ScheduledAction scheduledAction)
	{
		return Schedules.RemoveAll((ScheduleEntry entry) => entry.Action == scheduledAction);
	}

	public static List<ScheduleEntry> GetAllSchedules()
	{
		// Returns a time-sorted copy and leaves the shared list's order alone. An empty schedule
		// gives null, not an empty list.
		if (Schedules.Count > 0)
		{
			List<ScheduleEntry> copy = new List<ScheduleEntry>(Schedules.Count);
			copy.AddRange(Schedules);
			copy.Sort((ScheduleEntry x, ScheduleEntry y) => x.ActionTime.CompareTo(y.ActionTime));
			return copy;
		}
		return null;
	}

	public static bool HasScheduledTasks()
	{
		return Schedules.Count > 0;
	}

	public static ScheduledAction CheckSchedules()
	{
		ScheduleEntry nextEntry = GetNextEntry();
		// At most one action fires per call. With a start at 10:00 and a stop at 11:00, a call at
		// 11:30 returns StartRecording and the next call returns StopRecording.
		if (nextEntry != null && nextEntry.ActionTime <= DateTime.Now)
		{
			Schedules.Remove(nextEntry);
			return nextEntry.Action;
		}
		return ScheduledAction.None;
	}

	public static ScheduleEntry GetNextEntry()
	{
		int count = Schedules.Count;
		if (count > 0)
		{
			if (count > 1)
			{
				// Sorts the shared list in place, so index 0 holds the earliest time.
				Schedules.Sort((ScheduleEntry x, ScheduleEntry y) => x.ActionTime.CompareTo(y.ActionTime));
			}
			return Schedules[0];
		}
		return null;
	}
}
