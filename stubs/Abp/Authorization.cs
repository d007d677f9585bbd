// Stand-in for ABP.
namespace Volo.Abp.Authorization;

public class AbpAuthorizationException(string message) : Exception(message);
