/*
 * Reuses the create fields as they are.
 */
namespace Zalvotia.Ics.Attendance.Records.Dtos;

public class UpdateAttendanceLeaveDto : CreateAttendanceLeaveDto;
