using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    public interface IAppLicenseService : IService
    {
        string ProductCode { get; }

        LicenseCollection Licenses { get; }
        License PrimaryLicense { get; }
        License TransportLicense { get; }
        ExecutionTokenCollection ExecutionTokens { get; }
        ApplicationMode ApplicationMode { get; }

        /// <summary>
        ///     <para>Determines if there any licenses available.</para>
        /// </summary>
        /// <returns>
        ///		<c>True</c> if any license exists; otherwise, <c>False</c>.
        ///	</returns>
        /// <remarks>
        ///		<para>This function does not guarentee that the license is currently
        ///			available or valid.</para>
        /// </remarks>
        bool HasAnyLicense();

        /// <summary>
        ///     <para>Determines if any license has full functionality.</para>
        /// </summary>
        /// <returns>
        ///		<c>True</c> if full functionality is available; otherwise, <c>False</c>.
        ///	</returns>
        /// <remarks>
        ///		<para>This function does not guarentee that the license mode is
        ///			enabled or expired.</para>
        /// </remarks>
        bool IsFullFunctionality();

        /// <summary>
        /// Unlike the other checks, the name implies an immediate check rather than cached state.
        /// </summary>
        bool CheckLicensesDirect();

        bool HasRoleSingle(string strRole);

        /// <summary>
        /// strRoles holds several roles in one string; its format is defined by the implementation.
        /// </summary>
        bool HasRoleAny(string strRoles);
        bool HasRoleAll(string strRoles);

        bool ShouldAllowProductCode(string productCode);
        bool LicenseCheckNeeded();

        string TranslateLinkCode(string strCode);
    }
}
