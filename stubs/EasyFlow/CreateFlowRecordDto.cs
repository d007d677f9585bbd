// Stand-in for the EasyFlow module.

namespace Zalvotia.Ics.EasyFlow.Records.Dtos;

public class CreateFlowRecordDto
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
