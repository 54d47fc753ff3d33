/*
 * Records the result of an update check: its state, error text, check and display times, and any
 * newer version. NewVersion and NewVersionText share one field, and only the text form is written
 * to XML.
 */
using System;
using System.Xml.Serialization;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Model
{
	public class UpdateStateModel
	{
		private Version			_newVersion;

		public UpdateStateModel()
		{
			UpdateState		= UpdateState.Unknown;
			ErrorMessage	= string.Empty;
			LastCheck		= DateTime.Now;
			LastDisplay		= DateTime.Now;
			NewVersion		= null;
		}

		public UpdateState UpdateState { get; set; }

		public string NewVersionText
		{
			get
			{
				if (_newVersion != null)
				{
					return _newVersion.ToString();
				}
				return string.Empty;
			}
			set
			{
				// Text that doesn't parse is ignored, so an empty or malformed value leaves the
				// stored version in place rather than clearing it.
				if (Version.TryParse(value, out var newVersion))
				{
					_newVersion = newVersion;
				}
			}
		}

		public string ErrorMessage { get; set; }

		public DateTime LastCheck { get; set; }

		public DateTime LastDisplay { get; set; }

		[XmlIgnore]
		public Version NewVersion
		{
			get
			{
				return _newVersion;
			}
			set
			{
				_newVersion = value;
			}
		}

	}
}
