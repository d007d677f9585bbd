/*
 * Keeps an attendance leave's approval fields in step with its flow record. On each flow record
 * change, it loads the leave whose id is the record's BillId and sets FlowState and IsChecked from
 * the record's deletion flag and state.
 */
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
        var flowRecord = eventData.Entity;

        // Other bill types return before the lookup, because their BillId does not name a leave.
        if (flowRecord.BillType != FlowRecordBillType.AttendanceLeave)
        {
            return;
        }

        var leave = await LeaveRepository.GetAsync(flowRecord.BillId);

        // A deleted flow record resets the leave to no flow and unchecked.
        if (flowRecord.IsDeleted)
        {
            leave.FlowState = FlowBillCheckState.None;
            leave.IsChecked = false;
        }
        else
        {
            // A state outside these three cases leaves FlowState unchanged.
            switch (flowRecord.State)
            {
                case FlowRecordCheckState.Pending:
                    leave.FlowState = FlowBillCheckState.CheckPending;
                    break;
                case FlowRecordCheckState.Confirm:
                    leave.FlowState = FlowBillCheckState.Checking;
                    break;
                case FlowRecordCheckState.Reject:
                    leave.FlowState = FlowBillCheckState.Returned;
                    break;
            }

            // Only Confirm marks the leave checked, so Pending and Reject set it false.
            leave.IsChecked = flowRecord.State == FlowRecordCheckState.Confirm;
        }
    }
}
