using System.Security.Cryptography;
using System.Text;
using System;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Architecture.DeviceID.DeviceId;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi;

namespace WelmeLio.ApplicationCore.Boot.Local
{
    /// <summary>
    ///     <para>Facilities for obtaining and validating machine identification</para>
    /// </summary>
    public class MachineID
    {
        #region Fields
        const string TPR_CODE = "MACHINE-ID-KEY-PLACEHOLDER";

        readonly string _fingerPrint;
        readonly string _machineCode;
        readonly bool _bValid;

        /// <summary>
        /// Filled lazily by Local and then shared for the life of the process.
        /// </summary>
        static MachineID _machineIDLocal;
        #endregion Fields

        private MachineID()
        {
            try
            {
                // Any failure while collecting hardware data gives an empty, invalid ID;
                // FingerPrint then stays null.
                _fingerPrint = MakeMachineIDString();
                _machineCode = Encode(_fingerPrint);
                _bValid = true;
            }
            catch (Exception)
            {
                _machineCode = string.Empty;
                _bValid = false;
            }
        }

        /// <summary>
        ///     <para>Creates a <see cref="MachineID" /> instance from the
        ///         specified source.</para>
        /// </summary>
        /// <param name="strSource">The source string to load the machine
        ///		id from.</param>
        /// <remarks>
        ///		<para>The source string need not contain printable characters, 
        ///			all non-printable characters are removed from the string.</para>
        /// </remarks>
        public MachineID(string strSource)
        {
            try
            {
                // Everything except hex digits and hyphens is stripped, so pasted text with spaces
                // or line breaks still validates. A null source throws here and ends up invalid.
                System.Text.RegularExpressions.Regex RemoveSpecialCharactersPattern = new System.Text.RegularExpressions.Regex("[^0-9A-F\\-]", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                _machineCode = RemoveSpecialCharactersPattern.Replace(strSource, string.Empty);
                _bValid = Validate(_machineCode);
            }
            catch (Exception)
            {
                _machineCode = string.Empty;
                _bValid = false;
            }
        }

        #region Properties
        /// <summary>
        ///     <para>The externalizable tamper resistant machine identification code.</para>
        /// </summary>
        public string ID
        {
            get
            {
                return _machineCode;
            }
        }

        /// <summary>
        ///     <para>The source data used to create the machine ID.</para>
        /// </summary>
        /// <remarks>
        ///		<para>This data is not a vlaid store property.</para>
        /// </remarks>
        public string FingerPrint
        {
            get
            {
                return _fingerPrint;
            }
        }

        /// <summary>
        ///     <para>Indicates if the machine identification is valid.</para>
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _bValid;
            }
        }

        /// <summary>
        ///     <para>Gets an instance of the local machine's identification.</para>
        /// </summary>
        /// <value>
        ///		A <see cref="MachineID" /> instance representing the local
        ///		machine's identification.
        ///	</value>
        /// <remarks>
        ///		<para>The first call to retrieve this property instance will cache
        ///			the value avaliable for all subsequent references.</para>
        /// </remarks>
        public static MachineID Local
        {
            get
            {
                // The lock covers only the null check and creation, so concurrent first callers
                // share a single instance.
                lock (typeof(MachineID))
                {
                    if (_machineIDLocal == null)
                    {
                        _machineIDLocal = new MachineID();
                    }
                }

                return _machineIDLocal;
            }
        }
        #endregion Properties

        #region Functions
        /// <summary>
        ///     <para>Determines if the Machine ID is valid.</para>
        /// </summary>
        /// <param name="strSource">The machine identification to be tested.</param>
        /// <returns>
        ///		<c>True</c> if the specified source is a valid machine identification; 
        ///		otherwise, <c>False</c>.
        ///	</returns>
        public static bool Validate(string strSource)
        {
            // A valid code decodes to 24 bytes: a 16-byte MD5 hash followed by an 8-byte tamper
            // block computed from it.
            byte[] abCheck = strSource.HexDecode();

            if (abCheck.Length == 24)
            {
                byte[] abTamper = CreateTamper(abCheck, 0, 16);

                // The stored bytes from offset 16 on must equal a fresh tamper computed from the
                // first 16.
                return abCheck.CompareBytes(abTamper, 16, 0, abTamper.Length) == 0;
            }

            return false;
        }
        #endregion Functions

        #region Implementation
        string Encode(string strSource)
        {
            // Worked size: 16 hash bytes plus 8 MAC bytes give 24 bytes, the exact length Validate
            // requires.
            MD5CryptoServiceProvider cryptoProvider = new MD5CryptoServiceProvider();
            byte[] abResult = cryptoProvider.ComputeHash(UTF8Encoding.UTF8.GetBytes(strSource));
            byte[] abTamper = CreateTamper(abResult, 0, abResult.Length);

            // Hash and tamper are joined with a hyphen so the decoded bytes come in the order
            // Validate expects.
            return abResult.HexEncode(2, '-') + "-" + abTamper.HexEncode(2, '-');
        }

        static byte[] CreateTamper(byte[] abMachinID, int intStart, int intLength)
        {
            // The length is clamped so a short buffer cannot overrun the copy below.
            intLength = Math.Min(abMachinID.Length, intLength);

            byte[] abPassword = Encoding.UTF8.GetBytes(TPR_CODE);
            byte[] abMargedMachinID = new byte[intLength + abPassword.Length];

            // The ID bytes are written from intStart while the key bytes start at intLength; both
            // callers pass 0, which keeps the two copies from overlapping.
            Buffer.BlockCopy(abMachinID, 0, abMargedMachinID, intStart, intLength);
            Buffer.BlockCopy(abPassword, 0, abMargedMachinID, intLength, abPassword.Length);

            // The constant serves as both the MAC key and the appended suffix, so changing it
            // breaks every code already issued.
            using (Core.Encrypt.Legacy.MACTripleDES encrypt = new Core.Encrypt.Legacy.MACTripleDES(abPassword))
            {
                return encrypt.ComputeHash(abMargedMachinID);
            }
        }

        string MakeMachineIDString()
        {
            // The component list and its order make up the fingerprint; changing either changes
            // every machine's ID.
            WelmeLio.Core.Architecture.DeviceID.DeviceId.DeviceIdBuilder deviceId = new WelmeLio.Core.Architecture.DeviceID.DeviceId.DeviceIdBuilder()
            .AddMachineName()
            .OnWindows(windows => windows
            .AddProcessorId()
            .AddMacAddressFromWmi(true, true)
            .AddMotherboardSerialNumber()
            .AddSystemDriveSerialNumber()
            );

            deviceId.Formatter = new WelmeLio.Core.Architecture.DeviceID.DeviceId.Formatters.StringDeviceIdFormatter(
                new WelmeLio.Core.Architecture.DeviceID.DeviceId.Encoders.PlainTextDeviceIdComponentEncoder());

            return deviceId.ToString();
        }

        #endregion Implementation
    }
}
