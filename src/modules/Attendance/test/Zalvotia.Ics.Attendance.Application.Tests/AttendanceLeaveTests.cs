/*
 * Exercises both leave services on the in-memory stack, with Alice and Bob seeded in one Sales
 * department. Approval is simulated by writing a state into a leave's flow record and reading the
 * leave back, which fixes how record states map to the leave's flow state and checked flag. Other
 * tests cover owner-only personal records, defaults and permissions tied to the signed-in phone,
 * each admin list filter, and admin create, reset and delete.
 */
using Xunit;
using Zalvotia.Ics.Attendance.Records.Dtos;
using static Zalvotia.Ics.Attendance.Enums.AttendanceLeaveType;
using static Zalvotia.Ics.EasyFlow.Enums.FlowBillCheckState;
using static Zalvotia.Ics.EasyFlow.Enums.FlowRecordCheckState;

namespace Zalvotia.Ics.Attendance.Records;

[DependsOn(typeof(AttendanceApplicationModule))]
public class AttendanceTestModule : AbpModule;

public class AttendanceLeaveTests
{
    const string Leaves = "Attendance.AttendanceLeave";
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own provider, store and
    /// signed-in user.
    /// </summary>
    readonly IServiceProvider _services = AbpApplicationFactory.Create<AttendanceTestModule>();
    readonly Guid _alice;

    public AttendanceLeaveTests()
    {
        var sales = Get<IDepartmentRepository>().InsertAsync(new() { Name = "Sales" }).Result.Id;
        _alice = Get<IEmployeeRepository>().InsertAsync(new() { Name = "Alice", Phone = "1", DepartmentId = sales }).Result.Id;
        Get<IEmployeeRepository>().InsertAsync(new() { Name = "Bob", Phone = "2", DepartmentId = sales }).Wait();
    }

    T Get<T>() => _services.GetRequiredService<T>();
    IAttendanceMyLeaveRecordAppService My => Get<IAttendanceMyLeaveRecordAppService>();
    IAttendanceLeaveAppService Admin => Get<IAttendanceLeaveAppService>();
    IRepository<FlowRecord, Guid> FlowRecords => Get<IRepository<FlowRecord, Guid>>();

    /// <summary>
    /// The phone, padded to 32 digits, becomes the user id: phone "1" gives
    /// 00000000-0000-0000-0000-000000000001. With no permissions given, the personal one and the
    /// full administrative set are granted.
    /// </summary>
    void SignIn(string phone, params string[] permissions) => Get<CurrentUser>().SignIn(new Guid(phone.PadLeft(32, '0')), phone,
        permissions.Length > 0 ? permissions : ["Attendance.My.LeaveRecord", Leaves, Leaves + ".Create", Leaves + ".Update", Leaves + ".Delete"]);

    async Task<Guid> CreateMyLeave(string phone)
    {
        SignIn(phone);
        // Bob's phone "2" gets SickLeave, so a type filter can single out his leave.
        return (await My.CreateAsync(new() { LeaveType = phone == "2" ? SickLeave : Normal })).Id;
    }

    Task<FlowRecord> FlowRecordOf(Guid leave) => FlowRecords.FirstOrDefaultAsync(r => r.BillId == leave);

    // sets the leave's flow record to a state, as EasyFlow does, then reads the leave
    async Task<(FlowBillCheckState, bool)> StateOf(Guid leave, FlowRecordCheckState? state = null)
    {
        if (state is { } set)
        {
            var record = await FlowRecordOf(leave);
            record.State = set;
            await FlowRecords.UpdateAsync(record);
        }
        // Reads through the personal service, so the user signed in at that moment must own the
        // leave.
        var dto = await My.GetAsync(leave);
        return (dto.FlowState, dto.IsChecked);
    }

    [Fact]
    public async Task MyLeave_RaisesAFlow_WhoseOutcomeComesBack_AndUpdateReSendsIt()
    {
        var leave = await My.GetAsync(await CreateMyLeave("1"));
        var record = await FlowRecordOf(leave.Id);
        Assert.Equal((_alice, "Alice"), (leave.EmployeeId, leave.EmployeeName));
        Assert.Equal((FlowRecordCheckState.None, "Sales", "Leave request"), (record.State, record.DepartmentName, record.Name));
        // Record state Pending gives CheckPending and unchecked, Confirm gives Checking and
        // checked, Reject gives Returned and unchecked.
        Assert.Equal((CheckPending, false), await StateOf(leave.Id, Pending));
        Assert.Equal((Checking, true), await StateOf(leave.Id, Confirm));
        Assert.Equal((Returned, false), await StateOf(leave.Id, Reject));
        Assert.Equal(2, (await My.UpdateAsync(leave.Id, new() { LeaveDays = 2 })).LeaveDays);
        // The update alone sends the returned flow back to pending, with no state written here.
        Assert.Equal((CheckPending, false), await StateOf(leave.Id));
        await FlowRecords.DeleteAsync(record.Id);
        // With its flow record gone, the leave reports no flow state and is unchecked.
        Assert.Equal((FlowBillCheckState.None, false), await StateOf(leave.Id));
    }

    [Fact]
    public async Task MyRecords_StayPrivate_AndAreWithdrawn()
    {
        var bobs = await CreateMyLeave("2");
        var alices = await CreateMyLeave("1");
        // Alice signed in last, so only her leave lists, and Bob's reads as not found rather than
        // forbidden.
        Assert.Equal(alices, Assert.Single((await My.GetListAsync(new())).Items).Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => My.GetAsync(bobs));
        await Assert.ThrowsAsync<EntityNotFoundException>(() => My.DeleteAsync(bobs));
        await My.DeleteAsync(alices);
        Assert.Empty((await My.GetListAsync(new())).Items);
    }

    [Fact]
    public async Task DefaultsAndPermissions_FollowTheSignedInUser()
    {
        // Only the administrative read permission: defaults still load, but creation is refused.
        SignIn("1", Leaves);
        Assert.Equal((Normal, _alice), ((await My.GetDefaultAsync()).LeaveType, (await My.GetDefaultAsync()).EmployeeId));
        Assert.Equal((SickLeave, 1m), ((await Admin.GetDefaultAsync()).LeaveType, (await Admin.GetDefaultAsync()).LeaveDays));
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => My.CreateAsync(new()));
        // Phone "3" matches no employee, so defaults are null and a new leave has no employee
        // name.
        SignIn("3", "Attendance.My.LeaveRecord");
        Assert.Null(await My.GetDefaultAsync());
        Assert.Null(await Admin.GetDefaultAsync());
        Assert.Null((await Admin.GetAsync((await My.CreateAsync(new())).Id)).EmployeeName);
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => Admin.GetListAsync(new()));
    }

    [Fact]
    public async Task AdminList_Filters()
    {
        var bobs = await CreateMyLeave("2");
        var alices = await CreateMyLeave("1");
        // Confirming marks only Alice's leave as checked and Checking, so those two filters each
        // match just hers.
        await StateOf(alices, Confirm);
        async Task<Guid> Only(AttendanceLeaveGetListInput input) => Assert.Single((await Admin.GetListAsync(input)).Items).Id;
        Assert.Equal(2, (await Admin.GetListAsync(new())).TotalCount);
        Assert.Equal(alices, await Only(new() { EmployeeId = _alice }));
        Assert.Equal(bobs, await Only(new() { LeaveType = SickLeave }));
        Assert.Equal(alices, await Only(new() { IsChecked = true }));
        Assert.Equal(alices, await Only(new() { FlowState = Checking }));
    }

    [Fact]
    public async Task AdminCreate_RaisesAWaitingFlow_ThenEditResetAndDelete()
    {
        SignIn("1");
        var leave = (await Admin.CreateAsync(new())).Id;
        // An administrator's leave starts its flow at Wait, where a personal one starts at None.
        Assert.Equal(Wait, (await FlowRecordOf(leave)).State);
        Assert.Equal((Checking, true), await StateOf(leave, Confirm));
        Assert.Equal(SickLeave, (await Admin.UpdateAsync(leave, new() { LeaveType = SickLeave })).LeaveType);
        var reset = await Admin.ResetAsync(leave, new() { IsReset = true, ResetLeaveHours = 4 });
        Assert.Equal((true, 4m), (reset.IsReset, reset.ResetLeaveHours));
        // Leaving IsReset false clears the reset values even when hours are sent.
        reset = await Admin.ResetAsync(leave, new() { ResetLeaveHours = 4 });
        Assert.Equal((false, null), (reset.IsReset, reset.ResetLeaveHours));
        await Admin.DeleteAsync(leave);
        // AttendanceLeave is full-audited, so the in-memory repository only flags it deleted and
        // then hides it from reads.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Admin.GetAsync(leave));
    }
}
