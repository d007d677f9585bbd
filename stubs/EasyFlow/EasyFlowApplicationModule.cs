// Stand-in for this product's EasyFlow module.
namespace Zalvotia.Ics.EasyFlow;

public class EasyFlowApplicationModule : AbpModule;
