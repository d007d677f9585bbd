/*
 * Runs a console walk-through of both leave services on in-memory storage. It seeds a Sales
 * department and an employee whose phone equals the sign-in phone, then signs in and creates two
 * leaves of its own. The approver's decisions are played by writing Confirm and Reject into the
 * flow record of each leave. It then updates and lists leaves, and as administrator creates,
 * resets and deletes one, printing every step.
 */
using Zalvotia.Ics.Attendance;
using Zalvotia.Ics.Attendance.Records;
using Zalvotia.Ics.Attendance.Records.Dtos;
using static Zalvotia.Ics.EasyFlow.Enums.FlowRecordCheckState;

var services = AbpApplicationFactory.Create<ExampleModule>();
T Get<T>() => services.GetRequiredService<T>();
var sales = await Get<IDepartmentRepository>().InsertAsync(new() { Name = "Sales" });
await Get<IEmployeeRepository>().InsertAsync(new() { Name = "Alice", Phone = "13800000001", DepartmentId = sales.Id });
const string Leaves = "Attendance.AttendanceLeave";
// Grants the personal-record permission plus the administrative read, create, update and delete
// names, so one signed-in user can drive both services.
Get<CurrentUser>().SignIn(Guid.NewGuid(), "13800000001", "Attendance.My.LeaveRecord", Leaves, Leaves + ".Create", Leaves + ".Update", Leaves + ".Delete");

// Params over IEnumerable lets either a single DTO or a whole Items list be printed.
void Print(string step, params IEnumerable<AttendanceLeaveDto> leaves)
{
    foreach (var l in leaves)
        Console.WriteLine($"{step}: {l.EmployeeName} {l.LeaveType} {l.StartTime:d}-{l.EndTime:d} {l.LeaveDays} days, {l.FlowState}, checked {l.IsChecked}, reset {l.ResetLeaveDays} {l.ResetReason}");
}
var my = Get<IAttendanceMyLeaveRecordAppService>();
var admin = Get<IAttendanceLeaveAppService>();
var form = await my.GetDefaultAsync();
Print("My defaults", form);
var first = await my.CreateAsync(new() { StartTime = form.StartTime, EndTime = form.EndTime.AddDays(1), LeaveDays = 2 });
var second = await my.CreateAsync(new() { StartTime = form.StartTime, EndTime = form.EndTime, LeaveDays = 1 });
Print("My list", (await my.GetListAsync(new())).Items);
var flowRecords = Get<IRepository<FlowRecord, Guid>>();
foreach (var (leave, state) in new[] { (first, Confirm), (second, Reject) })
{
    var record = await flowRecords.FirstOrDefaultAsync(r => r.BillId == leave.Id);
    record.State = state;
    await flowRecords.UpdateAsync(record);
}
Print("After EasyFlow", (await my.GetListAsync(new())).Items);
// The tests expect an update to re-send the rejected leave's flow, putting it back to pending.
await my.UpdateAsync(second.Id, new() { StartTime = form.StartTime, LeaveDays = 3 });
Print("My update, re-sent", await my.GetAsync(second.Id));
Print("Admin list, checked", (await admin.GetListAsync(new() { IsChecked = true })).Items);
var created = await admin.CreateAsync(new() { StartTime = form.StartTime, LeaveDays = 1 });
Print("Admin create", created);
Print("Admin reset", await admin.ResetAsync(first.Id, new() { IsReset = true, ResetLeaveDays = 1.5m, ResetReason = "Back early" }));
await admin.DeleteAsync(created.Id);
Console.WriteLine($"Admin delete: {(await admin.GetListAsync(new())).TotalCount} leaves left");

[DependsOn(typeof(AttendanceApplicationModule))]
class ExampleModule : AbpModule;
