using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace WelmeLio.ApplicationCore.Common.Scripting
{
    /// <summary>
    /// Describes the entry assembly, the executable that started the process, not this library.
    /// </summary>
    public class TokenSupplierVersion
    {
        private readonly Assembly _assEntry;

        private readonly string _strName = string.Empty;
        private readonly string _strVersion = string.Empty;
        private readonly string _strAuthor = string.Empty;
        private readonly string _strProse = string.Empty;

        public TokenSupplierVersion()
        {
            _assEntry = Assembly.GetEntryAssembly();

            if (_assEntry.Location != null)
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(_assEntry.Location);

                _strName = fvi.ProductName;
                _strVersion = fvi.ProductVersion;
                _strAuthor = fvi.CompanyName;
                _strProse = fvi.LegalCopyright.Trim();

                if (_strProse.Length > 0) _strProse += "\n\n";

                _strProse += fvi.Comments.Trim();
            }
        }

        public string Name
        {
            get { return _strName; }
        }

        public string Version
        {
            get { return _strVersion; }
        }

        public string Author
        {
            get { return _strAuthor; }
        }

        public string Prose
        {
            get { return _strProse; }
        }

        #region Assembly Information

        // Returns the human-readable file description, it can be any string.
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly.
                object[] attributes = _assEntry.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one.
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it.
                    if (titleAttribute.Title != string.Empty)
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name.
                return Path.GetFileNameWithoutExtension(_assEntry.CodeBase);
            }
        }


        // Uses reflection to get the version of the entry assembly.
        public string AssemblyVersion
        {
            get { return _assEntry.GetName().Version.ToString(); }
        }

        // Returns the description of the entry assembly.
        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly.
                object[] attributes = _assEntry.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string.
                if (attributes.Length == 0)
                    return string.Empty;

                // If there is a Description attribute, return its value.
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }
        

        /// <summary>
        /// Only the first attribute is read. An absent attribute gives an empty string, not null.
        /// </summary>
        public string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly.
                object[] attributes = _assEntry.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string.
                if (attributes.Length == 0)
                    return string.Empty;
                
                // If there is a Product attribute, return its value.
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }
        
        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly.
                object[] attributes = _assEntry.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string.
                if (attributes.Length == 0)
                    return string.Empty;
                
                // If there is a Copyright attribute, return its value.
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }
        
        public string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly.
                object[] attributes = _assEntry.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string.
                if (attributes.Length == 0)
                    return string.Empty;
                
                // If there is a Company attribute, return its value.
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        #endregion
    }
}
