using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace WelmeLio.ApplicationCore.Boot.Model
	{
	public class VersionInformation
		{
		private readonly Assembly				_assEntry;
		private readonly String					_strName = String.Empty;
		private readonly String					_strVersion = String.Empty;
		private readonly String					_strAuthor = String.Empty;
		private readonly String					_strProse = String.Empty;

		public VersionInformation()
			{
			String strPath = Assembly.GetEntryAssembly().Location;

			_assEntry = Assembly.GetEntryAssembly();

			// GetVersionInfo needs a file path, so an empty Location skips the resource read
			// entirely.
			if ( !String.IsNullOrEmpty( strPath ) )
				{
				FileVersionInfo vi = FileVersionInfo.GetVersionInfo( strPath );

				_strName = vi.ProductName;
				_strVersion = vi.ProductVersion;
				_strAuthor = vi.CompanyName;
				_strProse = vi.LegalCopyright.Trim();
				if ( _strProse.Length > 0 )
					{
					_strProse += "\n\n";
					}
				_strProse += vi.Comments.Trim();
				}
			}

		/// <summary>
		/// Application Name
		/// </summary>
		public String Name
			{
			get
				{
				return _strName;
				}
			}

		/// <summary>
		/// Extended Version number
		/// </summary>
		public String Version
			{
			get
				{
				return _strVersion;
				}
			}

		/// <summary>
		/// Author of the Application
		/// </summary>
		public String Author
			{
			get
				{
				return _strAuthor;
				}
			}

		/// <summary>
		/// About information
		/// </summary>
		public String Prose
			{
			get
				{
				return _strProse;
				}
			}

		public String AssemblyTitle
			{
			get
				{
				Object[] arrAttributes = _assEntry.GetCustomAttributes( typeof( AssemblyTitleAttribute ), false );
				// The title attribute is used unless it is missing or empty. Otherwise the result
				// is the code-base file name without its extension.
				if ( arrAttributes.Length > 0 )
					{
					AssemblyTitleAttribute titleAttribute = ( AssemblyTitleAttribute ) arrAttributes[0];
					if ( titleAttribute.Title != String.Empty )
						{
						return titleAttribute.Title;
						}
					}
				return Path.GetFileNameWithoutExtension( _assEntry.CodeBase );
				}
			}

		public String AssemblyVersion
			{
			get
				{
				// This is the version from the assembly name, which can differ from Version, the
				// product version read from the file resource.
				return _assEntry.GetName().Version.ToString();
				}
			}

		public String AssemblyDescription
			{
			get
				{
				Object[] arrAttributes;

				arrAttributes = _assEntry.GetCustomAttributes( typeof( AssemblyDescriptionAttribute ), false );
				if ( arrAttributes.Length == 0 )
					{
					return String.Empty;
					}
				return ( ( AssemblyDescriptionAttribute ) arrAttributes[0] ).Description;
				}
			}

		public String AssemblyProduct
			{
			get
				{
				Object[] arrAttributes = _assEntry.GetCustomAttributes( typeof( AssemblyProductAttribute ), false );

				if ( arrAttributes.Length == 0 )
					{
					return String.Empty;
					}
				return ( ( AssemblyProductAttribute ) arrAttributes[0] ).Product;
				}
			}

		public String AssemblyCopyright
			{
			get
				{
				Object[] arrAttributes = _assEntry.GetCustomAttributes( typeof( AssemblyCopyrightAttribute ), false );
				if ( arrAttributes.Length == 0 )
					{
					return String.Empty;
					}
				return ( ( AssemblyCopyrightAttribute ) arrAttributes[0] ).Copyright;
				}
			}

		public String AssemblyCompany
			{
			get
				{
				Object[] arrAttributes = _assEntry.GetCustomAttributes( typeof( AssemblyCompanyAttribute ), false );
				if ( arrAttributes.Length == 0 )
					{
					return String.Empty;
					}
				return ( ( AssemblyCompanyAttribute ) arrAttributes[0] ).Company;
				}
			}
		}
	}
