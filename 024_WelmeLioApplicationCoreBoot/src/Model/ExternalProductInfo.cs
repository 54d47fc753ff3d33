using System;
using System.Windows.Media;
using System.IO;
using WelmeLio.ApplicationCore.Boot.Constant;

namespace WelmeLio.ApplicationCore.Boot.Model
	{
	/// <summary>
	/// Provides information related to other installed products
	/// </summary>
	public class ExternalProductInfo
		{
		/// <summary>
		/// Short code used by LicenseMaintenance 
		/// </summary>
		public String Code { get; internal set; }
		/// <summary>
		/// Name of product
		/// </summary>
		public String Name { get; internal set; }
		/// <summary>
		/// Full Product Name
		/// </summary>
		public String Description { get; internal set; }
		/// <summary>
		/// Relative path of small icon
		/// </summary>
		public ImageSource Icon { get; internal set; }
		/// <summary>
		/// Local Product Directory
		/// </summary>
		public String ProductPath { get; internal set; }
		/// <summary>
		/// Link to the online home page
		/// </summary>
		public String OnlineHome { get; internal set; }
		/// <summary>
		/// Local Product exe path
		/// </summary>
		public String ExePath { get; internal set; }
		/// <summary>
		/// If the file is present we return true to indicate the
		/// the program is installed. This isn't a perfect enquiry.
		/// </summary>
		public Boolean IsInstalled
			{
			// Only checks that the exe file exists, so a leftover file reads as installed and a
			// moved install reads as not installed.
			get
				{
				// Guards File.Exists from a null or empty path; returns false rather than
				// throwing.
				if ( String.IsNullOrEmpty( ExePath ) == true )
					{
					return false;
					}
				return File.Exists( ExePath );
				}
			}
		}
	}
