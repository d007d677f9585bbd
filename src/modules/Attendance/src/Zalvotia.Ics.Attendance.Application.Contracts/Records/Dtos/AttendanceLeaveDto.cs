/*
 * A leave as both leave services return it: the stored fields plus the employee's name. FlowState
 * and IsChecked track approval, and the Reset fields hold an administrator's correction.
 */
using Zalvotia.Ics.Attendance.Enums;

namespace Zalvotia.Ics.Attendance.Records.Dtos;

public class AttendanceLeaveDto : EntityDto<Guid>
{
    public Guid EmployeeId { get; set; }
    /// <summary>
    /// Tests expect null when the creator's phone matches no employee.
    /// </summary>
    public string EmployeeName { get; set; }
    public AttendanceLeaveType LeaveType { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public decimal LeaveDays { get; set; }
    public bool IsChecked { get; set; }
    public FlowBillCheckState FlowState { get; set; }
    public bool IsReset { get; set; }
    public DateTime? ResetStartTime { get; set; }
    public DateTime? ResetEndTime { get; set; }
    public decimal? ResetLeaveDays { get; set; }
    public decimal? ResetLeaveHours { get; set; }
    public string ResetReason { get; set; }
}
