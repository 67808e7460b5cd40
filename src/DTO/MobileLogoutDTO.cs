using EvroRa.Resources;

namespace EvroRa.DTO {
	/// <summary>
	/// Logout result holding both the success/fail text and a boolean outcome.
	/// </summary>
	public class MobileLogoutDTO : BaseDto {
		public string WebSuccessFail { get; set; }

		public bool LoggedOutSuccessfully { get; set; }
	}
}
