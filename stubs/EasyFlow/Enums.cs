// Stand-in for the EasyFlow module.
namespace Zalvotia.Ics.EasyFlow.Enums;

public enum FlowRecordBillType { AttendanceLeave }

public enum FlowRecordCheckState { None, Wait, Pending, Confirm, Reject }

public enum FlowBillCheckState { None, CheckPending, Checking, Returned }
