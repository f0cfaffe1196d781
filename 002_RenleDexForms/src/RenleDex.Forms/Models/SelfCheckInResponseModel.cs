/*
 * Result of a self check-in: success, and whether check-in had already happened.
 */
namespace RenleDex.Forms.Models
{
	public class SelfCheckInResponseModel
	{
		public bool Success { get; set; }
		public bool IsAlreadyCheckIn { get; set; }
	}
}
