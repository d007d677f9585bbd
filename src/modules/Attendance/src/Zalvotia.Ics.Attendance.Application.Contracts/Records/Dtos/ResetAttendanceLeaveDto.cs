/*
 * An administrator's correction to a leave; the tests expect the reset values to be dropped when
 * IsReset is false.
 */
namespace Zalvotia.Ics.Attendance.Records.Dtos;

public class ResetAttendanceLeaveDto
{
    public bool IsReset { get; set; }
    public DateTime? ResetStartTime { get; set; }
    public DateTime? ResetEndTime { get; set; }
    public decimal? ResetLeaveDays { get; set; }
    public decimal? ResetLeaveHours { get; set; }
    public string ResetReason { get; set; }
}
