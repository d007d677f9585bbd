/*
 * Optional list filters; the tests expect an empty input to list everything and each set filter to
 * narrow it.
 */
using Zalvotia.Ics.Attendance.Enums;

namespace Zalvotia.Ics.Attendance.Records.Dtos;

public class AttendanceLeaveGetListInput : PagedResultRequestDto
{
    public Guid? EmployeeId { get; set; }
    public AttendanceLeaveType? LeaveType { get; set; }
    public bool? IsChecked { get; set; }
    public FlowBillCheckState? FlowState { get; set; }
}
