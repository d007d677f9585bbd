/*
 * Administrative CRUD over all employees' leaves, plus a default form that can be null and a reset
 * that corrects a leave.
 */
using Zalvotia.Ics.Attendance.Records.Dtos;

namespace Zalvotia.Ics.Attendance.Records;

public interface IAttendanceLeaveAppService : ICrudAppService<AttendanceLeaveDto, Guid, AttendanceLeaveGetListInput, CreateAttendanceLeaveDto, UpdateAttendanceLeaveDto>
{
    Task<AttendanceLeaveDto?> GetDefaultAsync();

    Task<AttendanceLeaveDto> ResetAsync(Guid id, ResetAttendanceLeaveDto input);
}
