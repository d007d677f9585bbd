/*
 * Empty ABP module for the application-contracts layer; configures nothing.
 */
namespace Zalvotia.Ics.Attendance;

public class AttendanceApplicationContractsModule : AbpModule;
