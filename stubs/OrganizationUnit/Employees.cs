// Stand-in for the OrganizationUnit module.
namespace Zalvotia.Ics.OrganizationUnit.Employees;

public class Employee : AggregateRoot<Guid>
{
    public string Name { get; set; }
    public string Phone { get; set; }
    public Guid DepartmentId { get; set; }
}

public interface IEmployeeRepository : IRepository<Employee, Guid>;

public class EmployeeRepository(IServiceProvider serviceProvider)
    : InMemoryRepository<Employee, Guid>(serviceProvider), IEmployeeRepository;
