/*
 * Leave repository backed by the shared in-memory store, which lasts for the application's
 * lifetime.
 */
namespace Zalvotia.Ics.Attendance.Records;

public interface IAttendanceLeaveRepository : IRepository<AttendanceLeave, Guid>;

public class AttendanceLeaveRepository(IServiceProvider serviceProvider)
    : InMemoryRepository<AttendanceLeave, Guid>(serviceProvider), IAttendanceLeaveRepository;
