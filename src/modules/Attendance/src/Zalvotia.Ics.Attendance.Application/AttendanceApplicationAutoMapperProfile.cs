/*
 * Defines the AutoMapper maps between attendance leave entities and their DTOs, in both
 * directions.
 */
using AutoMapper;
using Zalvotia.Ics.Attendance.Records;
using Zalvotia.Ics.Attendance.Records.Dtos;

namespace Zalvotia.Ics.Attendance;

public class AttendanceApplicationAutoMapperProfile : Profile
{
    public AttendanceApplicationAutoMapperProfile()
    {
        // EmployeeName is left unset by this map, so validation does not expect a matching entity
        // member for it.
        CreateMap<AttendanceLeave, AttendanceLeaveDto>()
            .ForMember(_ => _.EmployeeName, opts => opts.Ignore());
        // MemberList.Source makes validation check that every DTO member lands on the entity, not
        // that every entity member gets filled.
        CreateMap<CreateAttendanceLeaveDto, AttendanceLeave>(MemberList.Source);
        CreateMap<UpdateAttendanceLeaveDto, AttendanceLeave>(MemberList.Source);
    }
}
