/*
 * Serves the signed-in user's own leave records: every list query and lookup is limited to records
 * that user created, so another user's record reads as not found. Creation finds the employee
 * whose phone matches the user's phone, saves the leave, then opens an approval flow record for
 * it; an update re-sends that flow. Output DTOs get the employee name from the employee
 * repository. GetDefaultAsync builds a prefilled leave for the same phone-matched employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Attendance.Enums;
using Zalvotia.Ics.Attendance.Localization;
using Zalvotia.Ics.Attendance.Records.Dtos;
using Zalvotia.Ics.EasyFlow.Enums;
using Zalvotia.Ics.EasyFlow.Records;
using Zalvotia.Ics.EasyFlow.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Attendance.Records;

public class AttendanceMyLeaveRecordAppService : CrudAppService<AttendanceLeave, AttendanceLeaveDto, Guid,
    AttendanceLeaveGetListInput, CreateAttendanceLeaveDto, UpdateAttendanceLeaveDto>, IAttendanceMyLeaveRecordAppService
{
    private readonly IAttendanceLeaveRepository _repository;

    /// <summary>
    /// These services are resolved from LazyServiceProvider on each access instead of being
    /// constructor parameters.
    /// </summary>
    private IEmployeeRepository EmployeeRepository => LazyServiceProvider.GetRequiredService<IEmployeeRepository>();
    private IDepartmentRepository DepartmentRepository => LazyServiceProvider.GetRequiredService<IDepartmentRepository>();
    private IFlowRecordAppService FlowRecordAppService => LazyServiceProvider.GetRequiredService<IFlowRecordAppService>();

    #region Permission

    /// <summary>
    /// All five CRUD operations check the same single policy.
    /// </summary>
    protected override string GetPolicyName { get; set; } = "Attendance.My.LeaveRecord";
    protected override string GetListPolicyName { get; set; } = "Attendance.My.LeaveRecord";
    protected override string CreatePolicyName { get; set; } = "Attendance.My.LeaveRecord";
    protected override string UpdatePolicyName { get; set; } = "Attendance.My.LeaveRecord";
    protected override string DeletePolicyName { get; set; } = "Attendance.My.LeaveRecord";
    #endregion
    
    public AttendanceMyLeaveRecordAppService(IAttendanceLeaveRepository repository) : base(repository)
    {
        _repository = repository;

        // Setting this makes the L[...] lookups in CreateAsync read from AttendanceResource.
        LocalizationResource = typeof(AttendanceResource);
    }

    protected override async Task<IQueryable<AttendanceLeave>> CreateFilteredQueryAsync(AttendanceLeaveGetListInput input)
    {
        // The creator filter always applies, and the optional filters only narrow within it. An
        // EmployeeId filter therefore returns only leaves this user created for that employee.
        return (await base.CreateFilteredQueryAsync(input))
            .Where(_ => _.CreatorId == CurrentUser.Id)
            .WhereIf(input.EmployeeId.HasValue, x => x.EmployeeId == input.EmployeeId)
            .WhereIf(input.LeaveType.HasValue, x => x.LeaveType == input.LeaveType)
            .WhereIf(input.IsChecked.HasValue, x => x.IsChecked == input.IsChecked)
            .WhereIf(input.FlowState.HasValue, x => x.FlowState == input.FlowState);
    }

    protected override async Task<AttendanceLeave> GetEntityByIdAsync(Guid id)
    {
        var entity = await base.GetEntityByIdAsync(id);
        // Throwing not-found rather than a permission error means a caller cannot tell another
        // user's record from a missing one.
        if (entity.CreatorId != CurrentUser.Id)
        {
            throw new EntityNotFoundException(typeof(AttendanceLeave), id);
        }
        return entity;
    }

    protected override async Task DeleteByIdAsync(Guid id)
    {
        // This call is made only for its ownership check. The base delete works from the id alone
        // and would not reject another user's record.
        await GetEntityByIdAsync(id);
        await base.DeleteByIdAsync(id);
    }

    public override async Task<AttendanceLeaveDto> CreateAsync(CreateAttendanceLeaveDto input)
    {
        await CheckCreatePolicyAsync();
        var entity = await MapToEntityAsync(input);

        TryToSetTenantId(entity);
        
        CreateFlowRecordDto flowRecordInputDto = null;
        // The employee is matched by phone number. If the user id, phone, employee or department
        // is missing, the leave is still saved, but no flow record is created and EmployeeId keeps
        // its mapped input value.
        if (CurrentUser != null)
        {
            if (CurrentUser.Id.HasValue && CurrentUser.PhoneNumber != null)
            {
                var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Phone == CurrentUser.PhoneNumber);
                if (employee != null)
                {
                    entity.EmployeeId = employee.Id;
                    var department = await DepartmentRepository.GetAsync(employee.DepartmentId);
                    if (department != null)
                    {
                        // BillId links the flow record to this leave through entity.Id, which
                        // MapToEntityAsync has already assigned before the insert.
                        flowRecordInputDto = new CreateFlowRecordDto()
                        {
                            Name = L["FlowBillName:AttendanceLeave"],
                            EmployeeId = employee.Id,
                            EmployeeName = employee.Name,
                            DepartmentId = employee.DepartmentId,
                            DepartmentName = department.Name,
                            BillType = FlowRecordBillType.AttendanceLeave,
                            BillId = entity.Id,
                            BillName = L["FlowBillName:AttendanceLeave"],
                            State = FlowRecordCheckState.None
                        };
                    }
                }
            }
        }
        
        // Saving immediately with autoSave true persists the leave row before the flow record that
        // points at its id is created.
        await Repository.InsertAsync(entity, true);
        
        if (flowRecordInputDto != null)
        {
            // The flow record is created only after a successful insert, so a failed insert never
            // leaves a flow without its leave.
            await FlowRecordAppService.CreateAsync(flowRecordInputDto);
        }
        
        return await MapToGetOutputDtoAsync(entity);
    }

    public override async Task<AttendanceLeaveDto> UpdateAsync(Guid id, UpdateAttendanceLeaveDto input)
    {
        var dto = await base.UpdateAsync(id, input);
        // The base update has already passed the ownership check through GetEntityByIdAsync. The
        // flow for this bill is then re-sent, keyed by the leave id.
        await FlowRecordAppService.ReSendAsync(dto.Id);
        return dto;
    }
    
    protected override async Task<AttendanceLeaveDto> MapToGetOutputDtoAsync(AttendanceLeave entity)
    {
        var dto = ObjectMapper.Map<AttendanceLeave, AttendanceLeaveDto>(entity);
        // Each single DTO costs one employee query, and the name stays unset when no employee
        // matches.
        var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Id == dto.EmployeeId);
        if (employee != null) dto.EmployeeName = employee.Name;
        return dto;
    }

    protected override async Task<List<AttendanceLeaveDto>> MapToGetListOutputDtosAsync(List<AttendanceLeave> entities)
    {
        // One query loads every employee for the whole page. Each DTO then searches that in-memory
        // list for its employee.
        var employees = await EmployeeRepository.GetListAsync();
        var dtos = ObjectMapper.Map<List<AttendanceLeave>, List<AttendanceLeaveDto>>(entities);
        foreach (var dto in dtos)
        {
            var employee = employees.FirstOrDefault(x => x.Id == dto.EmployeeId);
            if (employee != null) dto.EmployeeName = employee.Name;
        }
        return dtos;
    }
    
    /// <summary>
    /// Returns null when there is no user id, no phone, or no matching employee. Otherwise it
    /// returns a Normal leave that starts and ends on DateTime.Today, the server's local date at
    /// midnight.
    /// </summary>
    public virtual async Task<AttendanceLeaveDto> GetDefaultAsync()
    {
        if (CurrentUser != null)
        {
            if (CurrentUser.Id.HasValue && CurrentUser.PhoneNumber != null)
            {
                var employee = await EmployeeRepository.FirstOrDefaultAsync(_ => _.Phone == CurrentUser.PhoneNumber);
                if (employee != null)
                {
                    return new AttendanceLeaveDto()
                    {
                        LeaveType = AttendanceLeaveType.Normal,
                        EmployeeId = employee.Id,
                        EmployeeName = employee.Name,
                        StartTime = DateTime.Today,
                        EndTime = DateTime.Today
                    };
                }
            }
        }
        
        return null;
    }
}
