/*
 * Describes the running operating system and process. The OS version is read once from
 * Environment.OSVersion at construction and mapped to a BrandName by platform and version numbers.
 * Architecture is worked out again on each read from the process's pointer size.
 */
using System;
using Microsoft.Win32;

namespace WelmeLio.ApplicationCore.Common.Local
{
    public class EnvironmentInformation
    {
        public enum BrandName
        {
            /// <summary>
            /// Stays the value when no platform or version case matches, since _brandName is never
            /// assigned then; for example, an NT version with major 10, or version 6.3, reports
            /// Unknown.
            /// </summary>
            Unknown = 0,
            Windows95 = 1,
            Windows98 = 2,
            Windows98SE = 3,
            WindowsME = 4,
            WindowsNT351 = 5,
            WindowsNT4 = 6,
            Windows2000 = 7,
            WindowsXP = 8,
            WindowsVista = 9,
            Windows7 = 10,
            Windows8 = 11
        }

        public enum ProcessorArchitecture
        {
            _32Bit = 0,
            _64Bit = 1
        }

        private BrandName _brandName;
        private OperatingSystem _operatingSystem = null;
        private Version _versionOS = null;

        internal EnvironmentInformation()
        {
            InitOSInfo();
        }

        public BrandName OSName { get { return _brandName; } }

        public OperatingSystem OS { get { return _operatingSystem; } }

        public Version OSVersion { get { return _versionOS; } }

        public ProcessorArchitecture Architecture
        {
            get
            {
                // IntPtr.Size gives the bitness of this process rather than of the OS, so a 32-bit
                // process on 64-bit Windows reports _32Bit; any other size also falls back to
                // _32Bit.
                switch (IntPtr.Size)
                {
                    case 4: return ProcessorArchitecture._32Bit;

                    case 8: return ProcessorArchitecture._64Bit;
                }

                return ProcessorArchitecture._32Bit;
            }
        }

        private void InitOSInfo()
        {
            _operatingSystem    = System.Environment.OSVersion;
            _versionOS          = _operatingSystem.Version;

            if(_operatingSystem.Platform == System.PlatformID.Win32Windows)
            {
                // On the Win32Windows platform only the minor number separates the releases, with
                // cases 0, 10 and 90; any other minor leaves Unknown.
                switch(_versionOS.Minor)
                {
                    case 0:
                        _brandName = BrandName.Windows95;
                        break;

                    case 10:
                        if (_versionOS.Revision.ToString()=="2222A")
                        {
                            _brandName = BrandName.Windows98SE;
                        }
                        else
                        {
                            _brandName = BrandName.Windows98;
                        }
                        break;
                    case 90:
                        _brandName = BrandName.WindowsME;
                        break;
                }
            }
            else if(_operatingSystem.Platform == System.PlatformID.Win32NT)
            {
                // NT versions are chosen by major and then minor: every 3.x maps to NT351, 5.0 to
                // Windows2000, and any other 5.x, such as 5.1 or 5.2, to WindowsXP.
                switch(_versionOS.Major)
                {
                    case 3:
                        _brandName = BrandName.WindowsNT351;
                        break;

                    case 4:
                        _brandName = BrandName.WindowsNT4;
                        break;

                    case 5:
                        if(_versionOS.Minor == 0)
                        {
                           _brandName = BrandName.Windows2000;
                        }
                        else
                        {
                           _brandName = BrandName.WindowsXP;
                        }
                        break;
                    case 6:
                        // Only minors 0, 1 and 2 are named, so 6.3 or higher stays Unknown.
                        switch(_versionOS.Minor)
                        {
                            case 0:
                                _brandName = BrandName.WindowsVista;
                                break;

                            case 1:
                                _brandName = BrandName.Windows7;
                                break;

                            case 2:
                                _brandName = BrandName.Windows8;
                                break;
                        }
                        break;
                }
            }
        }

        }
}
