using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Boot.Product.Interface
{
    /// <summary>
    /// Interface implemented by a license option collection
    /// </summary>
    public interface ILicenseOptionCollection : IEnumerable<ILicenseOption>
    {
        /// <summary>
        /// Gets the number of unexpired license options.
        /// </summary>
        /// <value>The count of unexpired option.</value>
        int Count { get; }
        /// <summary>
        /// Gets the weight of the unexpired options.
        /// </summary>
        /// <value>the weight (or sum of value).</value>
        int Weight { get; }
        /// <summary>
        /// Gets the <see cref="ILicenseOption"/> at the specified index.
        /// </summary>
        ILicenseOption this[int intIndex] { get; }

        /// <summary>
        /// Adds the specified license option.
        /// </summary>
        /// <param name="strCode">The option code referenced in code.</param>
        /// <param name="strName">The name of the option.</param>
        /// <returns>The new option</returns>
        ILicenseOption Add(string strCode, string strName);
        /// <summary>
        /// Adds the specified license option.
        /// </summary>
        /// <param name="strCode">The option code referenced in code.</param>
        /// <param name="strName">The name of the option.</param>
        /// <param name="dtDateExpires">The date that the option automatically expires.</param>
        /// <returns>The new option</returns>
        ILicenseOption Add(string strCode, string strName, DateTime? dtDateExpires);
        /// <summary>
        /// Removes the specified license option.
        /// </summary>
        /// <param name="strCode">The option code.</param>
        /// <returns><c>true</c> if the specified option exists in the collection.</returns>
        bool Remove(string strCode);
        /// <summary>
        /// Clears all license options from the collection.
        /// </summary>
        void Clear();
        /// <summary>
        /// Returns the index of the specified option or <c>-1</c> if it's not in the collection.
        /// </summary>
        /// <param name="strCode">The option code..</param>
        /// <returns>The index.</returns>
        int IndexOf(string strCode);
        /// <summary>
        /// Test to see if the specified option exists.
        /// </summary>
        /// <param name="strCode">The option code.</param>
        /// <returns><c>true</c> if the specified option is in the collection</returns>
        bool HaveOption(string strCode);
        /// <summary>
        /// An enumeration of all unexpired roles/codes.
        /// </summary>
        /// <returns>An enumeration of the option codes.</returns>
        IEnumerable<ILicenseOption> OptionRoles();
        /// <summary>
        /// An enumeration of all valid roles/actions.
        /// </summary>
        /// <returns>An enumeration of all valid option role codes.</returns>
        IEnumerable<ILicenseOption> ValidOptionRoles();
    }
}
