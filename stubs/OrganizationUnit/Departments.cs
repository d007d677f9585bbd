// Stand-in for the OrganizationUnit module.
namespace Zalvotia.Ics.OrganizationUnit.Departments;

public class Department : AggregateRoot<Guid>
{
    public string Name { get; set; }
}

public interface IDepartmentRepository : IRepository<Department, Guid>;

public class DepartmentRepository(IServiceProvider serviceProvider)
    : InMemoryRepository<Department, Guid>(serviceProvider), IDepartmentRepository;
