/*
 * Kinds of bug report; Crash is the only one defined.
 */
namespace Dratavo.ServiceClients.Contracts
{
	public enum BugReportType
	{
		Crash
	}
}
