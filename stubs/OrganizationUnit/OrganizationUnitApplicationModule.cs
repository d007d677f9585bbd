// Stand-in for this product's OrganizationUnit module.
namespace Zalvotia.Ics.OrganizationUnit;

public class OrganizationUnitApplicationModule : AbpModule;
