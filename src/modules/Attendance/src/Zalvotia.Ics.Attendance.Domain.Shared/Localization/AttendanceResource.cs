/*
 * Empty marker type naming the module's localization resource.
 */
namespace Zalvotia.Ics.Attendance.Localization;

public class AttendanceResource;
