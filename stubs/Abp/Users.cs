// Stand-in for ABP.
namespace Volo.Abp.Users;

public class CurrentUser
{
    public Guid? Id { get; private set; }
    public string PhoneNumber { get; private set; }
    public HashSet<string> Permissions { get; private set; } = [];

    /// <summary>
    /// ABP's current user has no sign-in; it reads the ambient principal's claims.
    /// </summary>
    public void SignIn(Guid id, string phoneNumber, params string[] permissions) => (Id, PhoneNumber, Permissions) = (id, phoneNumber, [.. permissions]);
}
