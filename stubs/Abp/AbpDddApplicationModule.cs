// Stand-in for ABP.
namespace Volo.Abp.Application;

public class AbpDddApplicationModule : AbpModule;
