/*
 * Defines license and execution-token signature statuses, application modes, and license role code
 * strings.
 */
namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants
{
	public enum LicenseStatus
	{
		Unsigned = 0,
		BadSignature = 1,
		SignedInvalid = 2,
		SignedBadComputerID = 3,
		SignedValid = 4
	}

	/// <summary>
	/// Same names and numbers as LicenseStatus, but a separate type, so converting between them
	/// needs an explicit cast.
	/// </summary>
	public enum ExecutionTokenStatus
	{
		Unsigned = 0,
		BadSignature = 1,
		SignedInvalid = 2,
		SignedBadComputerID = 3,
		SignedValid = 4
	}

	public enum ApplicationMode
	{
		None,
		Free,
		Evaluation,
		Lite,
		Full
	}

	public static class KnownRoles
	{
		public const string ROLE_LITE = "LITE";
		public const string ROLE_FREE = "FREE";
		public const string ROLE_PRO_FULL = "PRO_FULL";
	}
}
