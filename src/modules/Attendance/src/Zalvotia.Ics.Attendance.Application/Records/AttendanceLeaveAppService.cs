/*
 * Serves leave requests through the generic create, read, update and delete operations, adding
 * filtering, employee-name lookup and a reset operation. When a leave is created, the current user
 * is matched to an employee by phone number. That employee becomes the leave's owner, and a
 * waiting approval flow record is filed that points at the new leave. Read paths fill in the
 * employee name, and the reset path overwrites or clears the adjusted leave values.
 */
using Zalvotia.Ics.Attendance.Enums;
using Zalvotia.Ics.Attendance.Localization;
using Zalvotia.Ics.Attendance.Records.Dtos;
using Zalvotia.Ics.EasyFlow.Enums;
using Zalvotia.Ics.EasyFlow.Records;
using Zalvotia.Ics.EasyFlow.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Users;

namespace Zalvotia.Ics.Attendance.Records;

/// <summary>
/// 考勤请假服务
/// </summary>
public class AttendanceLeaveAppService : CrudAppService<AttendanceLeave, AttendanceLeaveDto, Guid, AttendanceLeaveGetListInput, CreateAttendanceLeaveDto, UpdateAttendanceLeaveDto>, IAttendanceLeaveAppService
{
    private readonly IAttendanceLeaveRepository _repository;
    /// <summary>
    /// These services are resolved from the lazy provider only when first used, so the constructor
    /// takes only the leave repository.
    /// </summary>
    private IEmployeeRepository EmployeeRepository => LazyServiceProvider.GetRequiredService<IEmployeeRepository>();
    private IDepartmentRepository DepartmentRepository => LazyServiceProvider.GetRequiredService<IDepartmentRepository>();
    private IFlowRecordAppService FlowRecordAppService => LazyServiceProvider.GetRequiredService<IFlowRecordAppService>();
    /// <summary>
    /// The base CRUD operations check these permission names. ResetAsync reuses the update
    /// permission.
    /// </summary>
    protected override string GetListPolicyName { get; set; } = "Attendance.AttendanceLeave";
    protected override string CreatePolicyName { get; set; } = "Attendance.AttendanceLeave.Create";
    protected override string UpdatePolicyName { get; set; } = "Attendance.AttendanceLeave.Update";
    protected override string DeletePolicyName { get; set; } = "Attendance.AttendanceLeave.Delete";

    public AttendanceLeaveAppService(IAttendanceLeaveRepository repository) : base(repository)
    {
        _repository = repository;
        LocalizationResource = typeof(AttendanceResource);
    }

    /// <summary>
    /// 构建查询器
    /// </summary>
    /// <returns></returns>
    protected async override Task<IQueryable<AttendanceLeave>> CreateFilteredQueryAsync(AttendanceLeaveGetListInput input)
    {
        // Each WhereIf adds its filter only when that input value is supplied. If all four are
        // null, the base query is returned unchanged.
        var query = (await base.CreateFilteredQueryAsync(input))
          .WhereIf(input.EmployeeId.HasValue, x => x.EmployeeId == input.EmployeeId)
          .WhereIf(input.LeaveType.HasValue, x => x.LeaveType == input.LeaveType)
          .WhereIf(input.IsChecked.HasValue, x => x.IsChecked == input.IsChecked)
          .WhereIf(input.FlowState.HasValue, x => x.FlowState == input.FlowState);
        return query;
    }

    protected override async Task<AttendanceLeave> MapToEntityAsync(CreateAttendanceLeaveDto createInput)
    {
        var entity = await base.MapToEntityAsync(createInput);
        // The employee is found by matching the current user's phone number. If there is no user,
        // no phone or no matching employee, EmployeeId keeps whatever the input mapping gave it,
        // and no flow record is filed.
        if (CurrentUser?.Id != null && CurrentUser.PhoneNumber != null)
        {
            var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Phone == CurrentUser.PhoneNumber);
            if (employee != null)
            {
                entity.EmployeeId = employee.Id;
                var department = await DepartmentRepository.GetAsync(employee.DepartmentId);
                if (department != null)
                {
                    // This runs while the entity is being mapped, so the flow record is filed
                    // before the base create inserts the leave. BillId takes entity.Id from the
                    // base mapping, which links the record to this leave. The record starts in the
                    // waiting state.
                    await FlowRecordAppService.CreateAsync(new CreateFlowRecordDto
                    {
                        Name = L["AttendanceLeave"],
                        EmployeeId = employee.Id,
                        EmployeeName = employee.Name,
                        DepartmentId = employee.DepartmentId,
                        DepartmentName = department.Name,
                        BillType = FlowRecordBillType.AttendanceLeave,
                        BillId = entity.Id,
                        BillName = L["AttendanceLeave"],
                        State = FlowRecordCheckState.Wait,
                    });
                }
            }
        }
        return entity;
    }

    protected async override Task<AttendanceLeaveDto> MapToGetOutputDtoAsync(AttendanceLeave entity)
    {
        var dto = ObjectMapper.Map<AttendanceLeave, AttendanceLeaveDto>(entity);
        // If no employee matches, EmployeeName is left as the mapper set it.
        var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Id == dto.EmployeeId);
        if (employee != null)
        {
            dto.EmployeeName = employee.Name;
        }

        return dto;
    }

    protected async override Task<List<AttendanceLeaveDto>> MapToGetListOutputDtosAsync(List<AttendanceLeave> entities)
    {
        // All employees are loaded once without details and matched in memory, so a page of N
        // leaves costs one employee query instead of N.
        var employees = await EmployeeRepository.GetListAsync(false);
        var dtos = ObjectMapper.Map<List<AttendanceLeave>, List<AttendanceLeaveDto>>(entities);
        foreach (var dto in dtos)
        {
            var employee = employees.FirstOrDefault(x => x.Id == dto.EmployeeId);
            if (employee != null)
            {
                dto.EmployeeName = employee.Name;
            }
        }
        return dtos;
    }

    /// <summary>
    /// 获取默认参数
    /// </summary>
    /// <returns></returns>
    public virtual async Task<AttendanceLeaveDto?> GetDefaultAsync()
    {
        // A default form is returned only when the current user's phone matches an employee.
        // Otherwise the result is null.
        if (CurrentUser != null)
        {
            if (CurrentUser.Id != null && CurrentUser.PhoneNumber != null)
            {
                var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Phone == CurrentUser.PhoneNumber);
                if (employee != null)
                {
                    // For example, a user requesting defaults today gets a one-day sick leave that
                    // starts and ends today.
                    return new AttendanceLeaveDto()
                    {
                        LeaveType = AttendanceLeaveType.SickLeave,
                        EmployeeId = employee.Id,
                        EmployeeName = employee.Name,
                        StartTime = DateTime.Today,
                        EndTime = DateTime.Today,
                        LeaveDays = 1,
                    };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 重置请假信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public virtual async Task<AttendanceLeaveDto> ResetAsync(Guid id, ResetAttendanceLeaveDto input)
    {
        // Reset is an update, so it needs the update permission.
        await CheckUpdatePolicyAsync();

        // GetEntityByIdAsync from the base service throws when no leave has this id.
        var entity = await GetEntityByIdAsync(id);
        if (input.IsReset)
        {
            entity.IsReset = true;
            entity.ResetStartTime = input.ResetStartTime;
            entity.ResetEndTime = input.ResetEndTime;
            entity.ResetLeaveDays = input.ResetLeaveDays;
            entity.ResetLeaveHours = input.ResetLeaveHours;
            entity.ResetReason = input.ResetReason;
        }
        else
        {
            // Turning reset off clears every adjusted field to null, so earlier reset values
            // cannot outlive the flag.
            entity.IsReset = false;
            entity.ResetStartTime = null;
            entity.ResetEndTime = null;
            entity.ResetLeaveDays = null;
            entity.ResetLeaveHours = null;
            entity.ResetReason = null;
        }

        entity = await _repository.UpdateAsync(entity);

        // The saved entity is mapped through MapToGetOutputDtoAsync, so the result also carries
        // the employee name.
        return await MapToGetOutputDtoAsync(entity);
    }
}
