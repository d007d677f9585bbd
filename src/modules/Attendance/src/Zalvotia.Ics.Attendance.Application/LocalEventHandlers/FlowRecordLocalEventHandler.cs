using Zalvotia.Ics.Attendance.Records;
using Zalvotia.Ics.EasyFlow.Enums;
using Zalvotia.Ics.EasyFlow.Records;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.Attendance.LocalEventHandlers;

public class FlowRecordLocalEventHandler : ILocalEventHandler<EntityChangedEventData<FlowRecord>>, ITransientDependency
{
    readonly IAttendanceLeaveRepository LeaveRepository;

    public FlowRecordLocalEventHandler(IAttendanceLeaveRepository leaveRepository)
    {
        LeaveRepository = leaveRepository;
    }

    public virtual async Task HandleEventAsync(EntityChangedEventData<FlowRecord> eventData)
    {
        var leave = eventData.Entity;

        if (leave.BillType != FlowRecordBillType.AttendanceLeave)
        {
            return;
        }

        var flowrecord = await LeaveRepository.GetAsync(leave.BillId);

        if (leave.IsDeleted)
        {
            flowrecord.FlowState = FlowBillCheckState.None;
            flowrecord.IsChecked = false;
        }
        else
        {
            switch (leave.State)
            {
                case FlowRecordCheckState.Pending:
                    flowrecord.FlowState = FlowBillCheckState.CheckPending;
                    break;
                case FlowRecordCheckState.Confirm:
                    flowrecord.FlowState = FlowBillCheckState.Checking;
                    break;
                case FlowRecordCheckState.Reject:
                    flowrecord.FlowState = FlowBillCheckState.Returned;
                    break;
            }

            flowrecord.IsChecked = leave.State == FlowRecordCheckState.Confirm;
        }
    }
}
