using System;

namespace WelmeLio.ApplicationCore.Boot.Product.Interface
{
    /// <summary>
    /// Interface implemented by a license option
    /// </summary>
    public interface ILicenseOption
    {
        /// <summary>
        /// Gets the role or code for the option.  This never
        /// changes and is how a license option is referenced
        /// in code.
        /// </summary>
        /// <value>The role.</value>
        string Role { get; }
        /// <summary>
        /// Gets the name of the option.  This can be a user-created
        /// label or role.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }
        /// <summary>
        /// Gets the date when the option expires.  Once the option
        /// expires it will never be reactivated.
        /// </summary>
        /// <value>The date expires.</value>
        DateTime? DateExpires { get; }
        /// <summary>
        /// Tests whether the option is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified option is valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsValid();
    }
}
