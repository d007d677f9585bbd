/*
 * Input for a new leave; it has no employee, which comes from the signed-in user.
 */
using Zalvotia.Ics.Attendance.Enums;

namespace Zalvotia.Ics.Attendance.Records.Dtos;

public class CreateAttendanceLeaveDto
{
    public AttendanceLeaveType LeaveType { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public decimal LeaveDays { get; set; }
}
