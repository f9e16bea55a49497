using System;

namespace belreren.Scheduling
{
  public class ScheduleEntry
  {
    public ScheduledAction Action { get; set; }

    public System.Guid OperationId { get; set; }

    public DateTime ActionTime { get; set; }

    public string StartAt { get; set; }

    public string StopAt { get; set; }

    /// <summary>
    /// Start entries show StartAt and stop entries show StopAt; any other action shows only its fixed
    /// text.
    /// </summary>
    public override string ToString()
    {
      switch (Action)
      {
        case ScheduledAction.StartRecording: return LocalizedText.alh(-147264738) + StartAt;
        case ScheduledAction.StopRecording: return LocalizedText.alh(-147319755) + StopAt;
        default: return LocalizedText.alh(-147286930);
      }
    }
  }
}
