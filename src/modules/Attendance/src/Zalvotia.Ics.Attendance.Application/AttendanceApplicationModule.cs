/*
 * Hooks the attendance application layer into the ABP module graph and registers the object mapper
 * and AutoMapper profiles its services use.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Attendance;

[DependsOn(
    typeof(AttendanceDomainModule),
    typeof(AttendanceApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule)
)]
[DependsOn(typeof(AbpEventBusModule))]
[DependsOn(typeof(OrganizationUnit.OrganizationUnitApplicationModule))]
[DependsOn(typeof(EasyFlow.EasyFlowApplicationModule))]
public class AttendanceApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registers an object mapper keyed to this module, which AttendanceAppService selects
        // through its ObjectMapperContext.
        context.Services.AddAutoMapperObjectMapper<AttendanceApplicationModule>();
        
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Loads the AutoMapper profiles in this module's assembly, and validate: true checks
            // the maps at startup so an unmatched member fails early rather than at mapping time.
            options.AddMaps<AttendanceApplicationModule>(validate: true);
        });
    }
}
