/*
 * Base class for attendance application services that ties their localized text and object mapping
 * to this module's resource and mapper.
 */
using Zalvotia.Ics.Attendance.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Attendance;

public abstract class AttendanceAppService : ApplicationService
{
    protected AttendanceAppService()
    {
        LocalizationResource = typeof(AttendanceResource);
        ObjectMapperContext = typeof(AttendanceApplicationModule);
    }
}
