/*
 * Keeps a tree of settings in an XML file and is the root Setting that every node reports changes
 * to. The constructor loads the file if it exists, and each change raises a counter that Save
 * checks. Save writes through a temporary file that then replaces the original. Import merges
 * other files with Add, and Refresh re-reads this file with Update. Both stamp loaded values with
 * the last persist time so timestamps decide what is kept.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Globalization;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Settings.Helper;

namespace WelmeLio.Core.Architecture.Settings
{
	public class SettingStore
			: Setting
	{
		private	readonly	string			_strFileName;
		private				int				_intChangeCount;
		private				DateTime		_dtLastPersist;
		private				TypeCache		_typeCache;

		private static Regex	_sReValidName;

		private const string EXT_TEMP	= "settmp";
		private const string EXT_BAD	= "setbad";

		//-------------------------------------------
		//	Construction / Deconstruction
		//-------------------------------------------
		public SettingStore(string strFileName) : this(strFileName, DateTime.Now) { }

		private SettingStore(string strFileName, DateTime dtLastPersist)
			: base(null)
		{
			_dtLastPersist = dtLastPersist;
			// The base constructor has already reported a change for this node, so the count is
			// reset here.
			_intChangeCount = 0;
			_strFileName = strFileName;

			// A missing file leaves an empty tree. A file that fails to load is moved to a name
			// such as settings.setbad001, and the count is raised so the next Save writes a new
			// file.
			if (File.Exists(_strFileName) == true)
			{
				try
				{
					_Load(_strFileName);
				}
				catch (Exception ex)
				{
					//	Rename the file in order to try and protect it.
					//	The fact it wont be saved back to this file makes
					//	it all the more important the file is protected.
					string	strUnusedFileName = _GetUnusedFileName(_strFileName, EXT_BAD);

					if (File.Exists(_strFileName) == true && File.Exists(strUnusedFileName) == false)
					{
						File.Move(_strFileName, strUnusedFileName);
						_intChangeCount++;
					}

					AppLog.Output.WriteError("Settings loading '" + _strFileName + "'", "Setting Store", ex );
				}
			}
		}

		//-------------------------------------------
		//	Public Functions
		//-------------------------------------------
		public string	FileName
							=> _strFileName;

		public void Save()
		{
			if (_intChangeCount > 0)
			{
				int	intTries = 0;

				for (;;)
				{
					try
					{
						_Save(_strFileName);

						_intChangeCount = 0;
						_dtLastPersist = DateTime.Now;

						break;
					}
					catch (Exception ex)
					{
						// Saving gets up to five attempts, 250 ms apart. The fifth failure is
						// logged and rethrown, so a caller waits about one second at most before
						// seeing it.
						if (++intTries >= 5)
						{
							AppLog.Output.WriteError("Settings saving failed '" + _strFileName + "' after " + intTries.ToString() + " attempts.", "Setting Store", ex);
							throw ;
						}

						System.Threading.Thread.Sleep(250);
					}
				}
			}
		}

		public int Import(string strDir, string strFileMask, bool bOverWrite, bool bSave)
		{
			int			intImported = 0;
			int			intCount = 0;
			string[]	astrFiles = Directory.GetFiles(strDir, strFileMask);

			// Files merge in name order, ignoring case, so with overwrite a value from a later
			// file replaces the same value from an earlier file. A file that throws is logged and
			// skipped.
			Array.Sort(astrFiles, StringComparer.CurrentCultureIgnoreCase);

			while (intCount < astrFiles.Length)
			{
				try
				{
					if (_Import(astrFiles[intCount], bOverWrite) == true)
						intImported++;
				}
				catch (Exception ex)
				{
					AppLog.Output.WriteError("Settings importing '" + astrFiles[intCount] + "'", "Setting Store", ex);
				}

				++intCount;
			}

			// Save failures here are logged, not thrown, so the count of merged files is still
			// returned.
			if (bSave == true && intImported > 0)
			{
				try
				{
					Save();
				}
				catch (Exception ex)
				{
					AppLog.Output.WriteError("Settings importing, saving failed '" + _strFileName + "'", "Setting Store", ex);
				}
			}

			return intImported;
		}

		public bool Refresh()
		{
			bool	bRefreshed = false;

			if (File.Exists(_strFileName) == true)
			{
				// Every value in this separate store carries this store's last persist time.
				// Update takes a loaded value only where the local LastChange is older, so edits
				// made since the last Save are kept and untouched values follow the file.
				SettingStore ssChanges = new SettingStore(_strFileName, _dtLastPersist);

				Children.Update(ssChanges.Children);

				bRefreshed = true;
			}

			return bRefreshed;
		}

		public bool IsDirty()
		{
			return _intChangeCount != 0;
		}

		public static bool CheckEntryName(string strName, bool bThrow) 
		{
			// The regex is built on first use. A name starts with a letter or underscore, followed
			// by letters, digits or underscores in any case: 'Window_2' passes, while '2Window'
			// and 'A-B' fail.
			if (_sReValidName == null)
				_sReValidName = new Regex(@"^[A-Z_]([A-Z0-9_]+)?\z", RegexOptions.IgnoreCase | RegexOptions.Compiled);

			if (_sReValidName.IsMatch(strName) == false)
			{
				if (bThrow == true)
					throw new ArgumentException("'" + strName + "' is not a valid setting name.");

				return false;
			}

			return true;
		}

		//-------------------------------------------
		//	Internal Functions
		//-------------------------------------------
		internal void ValueChanged()
		{
			// Any Setting under this root calls this when its value or child list changes.
			_intChangeCount++;
		}

		//-------------------------------------------
		//	Private Functions
		//-------------------------------------------
		private bool _Import(string strFileName, bool bOverWrite)
		{
			bool	bImported = false;

			if (File.Exists(strFileName) == true)
			{
				// Import uses the same timestamping as Refresh, but Add merges by the overwrite
				// flag, not by time. This returns true whenever the file exists, even if no value
				// changes.
				SettingStore ssChanges = new SettingStore(strFileName, _dtLastPersist);

				Children.Add(ssChanges.Children, bOverWrite);

				bImported = true;
			}

			return bImported;
		}

		private void _Load(string strFileName)
		{
			string		strType = null;
			Setting		setCurrent = this;

			try
			{
				using (Stream strmInput = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (TextReader readerInput = new StreamReader(strmInput, new UTF8Encoding(false) ))
					{
						using (XmlReader xmlInput = XmlReader.Create(readerInput))
						{
							// Find the "Settings" node but dont throw we may be at the end of a valid but empty file!
							while (xmlInput.Read() == true && (xmlInput.NodeType != XmlNodeType.Element || xmlInput.Name != "Settings")) { }

							// Each element descends into a child named by its decoded tag and
							// remembers its Type attribute. A self-closing element and every end
							// tag climb back to the parent, and the closing Settings tag climbs
							// past the root, hence the reset to this.
							while (xmlInput.Read() == true)
							{
								switch (xmlInput.NodeType )
								{
									case XmlNodeType.Element:
											setCurrent = setCurrent.Children.Add(XmlConvert.DecodeName(xmlInput.Name));
											strType = xmlInput.GetAttribute("Type");
											if (xmlInput.IsEmptyElement == true)
											{
												setCurrent = setCurrent.Parent;
												if (setCurrent == null)
													setCurrent = this;
												strType = null;
											}
											break;

									case XmlNodeType.EndElement:
											setCurrent = setCurrent.Parent;
											if (setCurrent == null)
												setCurrent = this;
											strType = null;
											break;

									case XmlNodeType.Text:
											// Text is stored through Load, so no change is counted
											// and SetValue's branch check is bypassed. Whitespace
											// between tags is not a Text node and is ignored.
											if (setCurrent != null)
												setCurrent.Load(_ParseValue(strType, xmlInput.Value), _dtLastPersist);
											break;
								}
							}
						}
					}
				}
			}
			finally
			{
				_ParseClose();
			}
		}

		private void _Save(string strFileName)
		{
			// The tree goes to a spare name such as settings.settmp001 first, and only a complete
			// write replaces the original. Once the original is deleted, the temporary file is
			// kept, as it is then the only copy.
			string	strTempName = _GetUnusedFileName(strFileName, EXT_TEMP);
			bool	bOriginalDeleted = false;

			try
			{
				XmlWriterSettings	xmlSettings = new XmlWriterSettings();
				xmlSettings.Indent= true;
				xmlSettings.CloseOutput = false;
				xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;

				using (Stream strmTarget = new FileStream(strTempName, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					using (TextWriter writerTarget = new StreamWriter(strmTarget, new UTF8Encoding(false)))
					{
						using (XmlWriter xmlOutput = XmlWriter.Create(writerTarget, xmlSettings))
						{
							xmlOutput.WriteStartElement("Settings");

							LastChange = _dtLastPersist;

							_WriteBranch(xmlOutput, this.Children);

							// Settings
							xmlOutput.WriteEndElement();
						}
					}
				}

				if (File.Exists(strTempName) == true)
				{
					File.Delete(strFileName);
					bOriginalDeleted = true;
					File.Move(strTempName, strFileName);
				}
			}
			catch (Exception)
			{
				if (bOriginalDeleted == false)
					File.Delete(strTempName);
				throw;
			}
		}

		private object _ParseValue(string strTypeName, string strValue)
		{
			if (string.IsNullOrEmpty(strTypeName) == false)
			{
				Type	xType = null;

				if( _typeCache == null )
					_typeCache = new TypeCache();

				xType = _typeCache.GetTypeFromName(strTypeName);

				if (xType != null)
				{
					// Enums parse by name, ignoring case. Other types need a TypeConverter that
					// accepts strings and parse with the invariant culture. Otherwise the raw text
					// is returned, as it is with no type name or one the cache cannot resolve.
					if (xType.IsEnum == true)
						return	Enum.Parse(xType, strValue, true);

					TypeConverter	xConverter = TypeDescriptor.GetConverter(xType);

					if (xConverter.CanConvertFrom(typeof(string)) == false)
						return strValue;

					return	xConverter.ConvertFrom(null, CultureInfo.InvariantCulture, strValue);
				}
			}

			return	strValue;
		}

		private void _ParseClose()
		{
			if (_typeCache != null)
			{
				_typeCache.Clear();
				_typeCache = null;
			}
		}

		private void _WriteBranch(XmlWriter xmlOutput, SettingCollection scSource)
		{
			foreach (var val in scSource)
			{
				// Every node, written or not, is stamped with the persist time. Save then moves
				// _dtLastPersist forward, so these values count as older at the next Refresh.
				val.Value.LastChange = _dtLastPersist;

				// A node with no value and no children is left out of the file, and an empty
				// string counts as no value.
				if (val.Value.IsEmpty() == false)
				{
					xmlOutput.WriteStartElement(XmlConvert.EncodeName(val.Key));

					if (val.Value.HasValue() == true)
					{
						Type	xType = val.Value.Value.GetType();
						bool	bUsedName = false;
						TypeCode typeCode = Type.GetTypeCode(xType);

						// Strings get no Type attribute, so they load back as strings. Other
						// primitives write their TypeCode name and invariant text, so an int 42
						// becomes Type="Int32" with text 42.
						switch (typeCode)
						{
							case TypeCode.Object:
									bUsedName = true;
									break;
							case TypeCode.String:
									xmlOutput.WriteString (_FormatValue(val.Value.Value.ToString()));
									break;
							case TypeCode.Empty:
							case TypeCode.DBNull:
									break;

							// An enum reports its underlying type's code, so it lands here; IsEnum
							// then routes it to the full type name and its ToString text.
							default:
									if (xType.IsEnum == true)
									{
										bUsedName = true;
									}
									else
									{
										xmlOutput.WriteAttributeString("Type", typeCode.ToString ());
										xmlOutput.WriteString (Convert.ToString (val.Value.Value, CultureInfo.InvariantCulture));
									}
									break;
						}

						if (bUsedName == true)
						{
							// Only use the full name for complex objects and str that cannot be
							// simply parsed out.

							xmlOutput.WriteAttributeString("Type", xType.FullName );
							xmlOutput.WriteString(_FormatValue(val.Value.Value.ToString()));
						}
					}

					if (val.Value.IsBranch() == true)
						_WriteBranch(xmlOutput, val.Value.Children);

					xmlOutput.WriteEndElement ();
				}
			}
		}

		public static string _FormatValue(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			int	intLength = text.Length;
			StringBuilder	sb = new StringBuilder(intLength);
			int	ix = 0;

			while (ix < intLength)
			{
				if (text[ix] != '\0')
				{
					if (XmlConvert.IsXmlChar(text[ix]) == true)
					{
						sb.Append(text[ix]);
					}
					else
					{
						if (ix + 1 < intLength && XmlConvert.IsXmlSurrogatePair(text[ix + 1], text[ix]) == true)
						{
							sb.Append(text[ix]);
							sb.Append(text[ix + 1]);
							ix++;
						}
					}
				}

				ix++;
			}

			return sb.ToString();
		}

		private string _GetUnusedFileName(string strTargetPath, string strExt)
		{
			string	strResult;
			int		intCount = 0;
			// For settings.xml with EXT_BAD, this tries settings.setbad001, then
			// settings.setbad002 and so on. After 1000 it stops and returns the last name even if
			// that file exists.
			string	strPattern = "{0}." + strExt + "{1:000}";
			string	strPath = Path.GetDirectoryName(strTargetPath) ?? string.Empty;
			string	strName = Path.GetFileNameWithoutExtension(strTargetPath);

			do
			{
				intCount++;
				strResult = Path.Combine(strPath, string.Format(strPattern, strName, intCount));
			}
			while (File.Exists(strResult) == true && intCount < 1000);

			return strResult;
		}
	}
}
