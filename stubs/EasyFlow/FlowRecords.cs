// Stand-in for the EasyFlow module.
using Zalvotia.Ics.EasyFlow.Records.Dtos;

namespace Zalvotia.Ics.EasyFlow.Records;

public class FlowRecord : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }
    public Guid EmployeeId { get; set; }
    public string EmployeeName { get; set; }
    public Guid DepartmentId { get; set; }
    public string DepartmentName { get; set; }
    public FlowRecordBillType BillType { get; set; }
    public Guid BillId { get; set; }
    public string BillName { get; set; }
    public FlowRecordCheckState State { get; set; }
}

public interface IFlowRecordAppService : IApplicationService
{
    Task CreateAsync(CreateFlowRecordDto input);
    Task ReSendAsync(Guid billId);
}

public class FlowRecordAppService(IRepository<FlowRecord, Guid> repository) : ApplicationService, IFlowRecordAppService
{
    static readonly IMapper Mapper = new MapperConfiguration(c => c.CreateMap<CreateFlowRecordDto, FlowRecord>()).CreateMapper();

    public Task CreateAsync(CreateFlowRecordDto input) => repository.InsertAsync(Mapper.Map<FlowRecord>(input));

    public async Task ReSendAsync(Guid billId)
    {
        var record = await repository.FirstOrDefaultAsync(r => r.BillId == billId);
        if (record == null) return;
        record.State = FlowRecordCheckState.Pending;
        await repository.UpdateAsync(record);
    }
}
