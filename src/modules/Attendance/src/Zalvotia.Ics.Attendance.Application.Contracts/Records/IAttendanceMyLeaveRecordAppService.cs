/*
 * CRUD over the signed-in user's own leaves, plus a default form for a new one.
 */
using Zalvotia.Ics.Attendance.Records.Dtos;

namespace Zalvotia.Ics.Attendance.Records;

public interface IAttendanceMyLeaveRecordAppService : ICrudAppService<AttendanceLeaveDto, Guid, AttendanceLeaveGetListInput, CreateAttendanceLeaveDto, UpdateAttendanceLeaveDto>
{
    Task<AttendanceLeaveDto> GetDefaultAsync();
}
