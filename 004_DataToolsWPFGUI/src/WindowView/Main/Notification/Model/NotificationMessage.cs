/*
 * One notification entry holding text, a level, a local creation time and an origin. The four
 * constructors set the origin either as a Type or as a string tag, and never both. The display
 * name for a Type is looked up once, on first read. ShouldPurge ages the entry out against a limit
 * chosen by level and hides it, and a hidden entry stays purgeable unless IsVisible is set back to
 * true.
 */
using System;
using System.ComponentModel;
using System.Linq;

using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Extensions;

using DataTools.WPFGUI.WindowView.Main.Constant;

namespace DataTools.WPFGUI.WindowView.Main.Notification.Model
{
	public class NotificationMessage : NotificationObject
	{
		#region Variable

		private readonly Type _typeSource;
		/// <summary>
		/// This field caches TypeSourceName, and null means the name has not been looked up yet.
		/// </summary>
		private string _typeSourceName;
		private readonly string _uniqueTag;
		private readonly string _messageDisplay;
		private readonly MessageLevel _messageLevel;
		private readonly DateTime _dtCreated;
		private bool _isVisible = true;

		#endregion //Variable

		#region Constructor
		internal NotificationMessage(Type typeSource, string message)
		{
			_typeSource = typeSource;
			_typeSourceName = null;
			_uniqueTag = null;
			_messageDisplay = message;
			_messageLevel = MessageLevel.Information;
			// DateTime.Now is local time, and AgeMillSeconds measures against the same clock.
			_dtCreated = DateTime.Now;
		}

		internal NotificationMessage(Type typeSource, string message, MessageLevel messageLevel)
		{
			_typeSource = typeSource;
			_typeSourceName = null;
			_uniqueTag = null;
			_messageDisplay = message;
			_messageLevel = messageLevel;
			_dtCreated = DateTime.Now;
		}

		internal NotificationMessage(string uniqueTag, string message)
		{
			_typeSource = null;
			_typeSourceName = null;
			_uniqueTag = uniqueTag;
			_messageDisplay = message;
			_messageLevel = MessageLevel.Information;
			_dtCreated = DateTime.Now;
		}

		internal NotificationMessage(string uniqueTag, string message, MessageLevel messageLevel)
		{
			_typeSource = null;
			_typeSourceName = null;
			_uniqueTag = uniqueTag;
			_messageDisplay = message;
			_messageLevel = messageLevel;
			_dtCreated = DateTime.Now;
		}
		#endregion //Constructor

		#region Properties

		public Type TypeSource
		{ get { return _typeSource; } }

		public string TypeSourceName
		{
			get
			{
				// ResolveSourceName returns an empty string rather than null when no Type is set,
				// so the result is cached and the lookup runs at most once.
				if (_typeSourceName == null)
				{
					_typeSourceName = ResolveSourceName();
				}
				return _typeSourceName;
			}
		}

		public string UniqueTag
		{ get { return _uniqueTag; } }

		public string Message
		{ get { return _messageDisplay; } }

		public MessageLevel Level
		{ get { return _messageLevel; } }

		public DateTime Created
		{ get { return _dtCreated; } }

		public bool IsNormal
		{ get { return _messageLevel == MessageLevel.Information; } }

		/// <summary>
		/// The age is truncated to whole milliseconds, and the int range covers ages up to about
		/// 24.8 days.
		/// </summary>
		public int AgeMillSeconds
		{ get { return (int)(DateTime.Now - _dtCreated).TotalMilliseconds; } }

		public bool IsVisible
		{
			get { return _isVisible; }
			set { _isVisible = value; }
		}
		#endregion //Properties

		public bool ShouldPurge(int normalAge, int warningAge)
		{
			// Once the entry is hidden the age check is skipped, and the method keeps returning
			// true.
			if (_isVisible)
			{
				switch (_messageLevel)
				{
					// Warning and Error share the second limit and every other level uses the
					// first. With normalAge 5000 and warningAge 15000, a 7000 ms old Warning stays
					// visible while an Information entry of the same age is purged. The comparison
					// is strict, so an age equal to the limit purges the entry.
					case MessageLevel.Warning:
					case MessageLevel.Error:
						_isVisible = AgeMillSeconds < warningAge;
						break;
					default:
						_isVisible = AgeMillSeconds < normalAge;
						break;
				}
			}
			return !_isVisible;
		}

		private string ResolveSourceName()
		{
			if (_typeSource == null) { return string.Empty; }

			string strName;
			// With inherit set to true, a DisplayNameAttribute on a base type is found as well,
			// and its text is used unchanged.
			var tAttribute = _typeSource.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
			if (tAttribute != null)
			{
				strName = tAttribute.DisplayName;
			}
			else
			{
				strName = _typeSource.Name;
				// Without the attribute the type name has CmdAction removed before Format.AddSpace
				// runs, so a type named ExportCmdAction passes Export to it.
				strName = Format.AddSpace(strName.Replace("CmdAction", string.Empty));
			}
			return strName;
		}
	}
}
