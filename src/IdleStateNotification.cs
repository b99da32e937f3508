namespace Dratavo.Radium.Mac
{
	/// <summary>
	/// Names of the notifications for entering and leaving the idle state.
	/// </summary>
	public class IdleStateNotification
	{
		/// <summary>
		/// Idle-state enter notification.
		/// </summary>
		public static string IdleStateEnter = "NotifyIdleStateEnter";

		/// <summary>
		/// Idle-state exit notification.
		/// </summary>
		public static string IdleStateExit = "NotifyIdleStateExit";
	}
}
