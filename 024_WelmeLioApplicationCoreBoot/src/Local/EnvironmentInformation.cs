using System;

namespace WelmeLio.ApplicationCore.Boot.Local
{
    /// <summary>
    ///     <para>Provides information about the environment.</para>
    /// </summary>
    public class EnvironmentInformation
    {
        #region Enumerations
        /// <summary>
        ///     <para>Specifies the OS name.</para>
        /// </summary>
        public enum BrandName
        {
            /// <summary>
            ///     <para>Unknown or unavailable.</para>
            /// </summary>
            Unknown,
            /// <summary>
            ///     <para>The Windows 95 OS.</para>
            /// </summary>
            Windows95,
            /// <summary>
            ///     <para>The Windows 98 OS.</para>
            /// </summary>
            Windows98,
            /// <summary>
            ///     <para>The Windows 98 Second Edition (SE) OS.</para>
            /// </summary>
            Windows98SE,
            /// <summary>
            ///     <para>The Windows ME OS.</para>
            /// </summary>
            WindowsME,
            /// <summary>
            ///     <para>The Windows NT 3.51 OS.</para>
            /// </summary>
            WindowsNT351,
            /// <summary>
            ///     <para>The Windows NT 4 OS.</para>
            /// </summary>
            WindowsNT4,
            /// <summary>
            ///     <para>The Windows 2000 OS.</para>
            /// </summary>
            Windows2000,
            /// <summary>
            ///     <para>The Windows XP OS.</para>
            /// </summary>
            WindowsXP,
            /// <summary>
            ///     <para>The Windows Vista OS.</para>
            /// </summary>
            WindowsVista,
            /// <summary>
            ///     <para>The Windows 7 OS.</para>
            /// </summary>
            Windows7,
            /// <summary>
            ///     <para>The Windows 8 OS.</para>
            /// </summary>
            Windows8,
        }

        /// <summary>
        ///     <para>Specifies the processor architecture.</para>
        /// </summary>
        public enum ProcessorArchitecture
        {
            /// <summary>
            ///     <para>The processor is 32-bit.</para>
            /// </summary>
            _32Bit,
            /// <summary>
            ///     <para>The processor is 64-bit.</para>
            /// </summary>
            _64Bit,
        }
        #endregion Enumerations

        #region Private variables

        /// <summary>
        /// Stays Unknown (the default enum value) when the platform or version numbers match none
        /// of the cases in InitOSInfo.
        /// </summary>
        BrandName _brandName;
        OperatingSystem _operatingSystem;
        Version _versionOS;

        #endregion Private variables

        #region Constructors/Destructors


        /// <summary>
        ///     <para>Initialises a new instance of the <see cref="EnvironmentInformation" />
        ///         class.</para>
        /// </summary>
        internal EnvironmentInformation()
            : base()
        {
            // All OS fields are captured once here, so the properties return a snapshot taken at
            // construction.
            InitOSInfo();
        }

        #endregion Constructors/Destructors

        #region public Properties

        /// <summary>
        ///     <para>Gets the OS product name.</para>
        /// </summary>
        /// <value>
        ///		A <see cref="BrandName" /> enumeration value that indentifies
        ///		the OS product name.
        ///	</value>
        public BrandName OSName
        {
            get
            {
                return _brandName;
            }
        }

        public OperatingSystem OS
        {
            get
            {
                return _operatingSystem;
            }
        }

        public Version OSVersion
        {
            get
            {
                return _versionOS;
            }
        }

        /// <summary>
        ///     <para>Indicates the processor architecture of the environment.</para>
        /// </summary>
        /// <value>
        ///		A member of the <see cref="ProcessorArchitecture" /> enumeration.
        ///	</value>
        public ProcessorArchitecture Architecture
        {
            get
            {
                // Reports the bitness of the running process, not of the processor: a 32-bit
                // process on 64-bit Windows sees a 4-byte IntPtr and reports _32Bit.
                switch (IntPtr.Size)
                {
                    case 4:
                        {
                            return ProcessorArchitecture._32Bit;
                        }
                    case 8:
                        {
                            return ProcessorArchitecture._64Bit;
                        }
                }
                // Any pointer size other than 4 or 8 falls back to _32Bit.
                return ProcessorArchitecture._32Bit;
            }
        }

        #endregion public Properties

        #region Private Methods

        void InitOSInfo()
        {
            _operatingSystem = Environment.OSVersion;
            _versionOS = _operatingSystem.Version;

            // Win32Windows marks the 9x family, where the minor number tells the products apart;
            // Win32NT products are told apart by the major number first.
            if (_operatingSystem.Platform == PlatformID.Win32Windows)
            {
                switch (_versionOS.Minor)
                {
                    case 0:
                        _brandName = EnvironmentInformation.BrandName.Windows95;
                        break;
                    case 10:
                        // Revision is an int, so its text holds only digits and this comparison is
                        // never true; Windows 98 and 98 SE both come out as Windows98.
                        if (_versionOS.Revision.ToString() == "2222A")
                        {
                            _brandName = EnvironmentInformation.BrandName.Windows98SE;
                        }
                        else
                        {
                            _brandName = EnvironmentInformation.BrandName.Windows98;
                        }
                        break;
                    case 90:
                        _brandName = EnvironmentInformation.BrandName.WindowsME;
                        break;
                    default:
                        break;
                }
            }
            else if (_operatingSystem.Platform == PlatformID.Win32NT)
            {
                // NT 6.x above minor 2, and every major version above 6, leave the name as
                // Unknown.
                switch (_versionOS.Major)
                {
                    case 3:
                        _brandName = EnvironmentInformation.BrandName.WindowsNT351;
                        break;
                    case 4:
                        _brandName = EnvironmentInformation.BrandName.WindowsNT4;
                        break;
                    case 5:
                        if (_versionOS.Minor == 0)
                        {
                            _brandName = EnvironmentInformation.BrandName.Windows2000;
                        }
                        else
                        {
                            // Every 5.x other than 5.0 maps to WindowsXP.
                            _brandName = EnvironmentInformation.BrandName.WindowsXP;
                        }
                        break;
                    case 6:
                        switch (_versionOS.Minor)
                        {
                            case 0:
                                _brandName = EnvironmentInformation.BrandName.WindowsVista;
                                break;
                            case 1:
                                _brandName = EnvironmentInformation.BrandName.Windows7;
                                break;
                            case 2:
                                _brandName = EnvironmentInformation.BrandName.Windows8;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        #endregion Private Methods
    }
}
