/*
 * Leave kinds; tests expect Normal for personal defaults, SickLeave for administrative.
 */
namespace Zalvotia.Ics.Attendance.Enums;

public enum AttendanceLeaveType
{
    Normal,
    SickLeave
}
