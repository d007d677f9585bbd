/*
 * Empty ABP module for the domain layer; configures no services.
 */
namespace Zalvotia.Ics.Attendance;

public class AttendanceDomainModule : AbpModule;
