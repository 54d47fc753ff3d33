/*
 * Produces and checks a 24-byte machine code. The local code comes from a hardware fingerprint
 * (machine name, processor ID, MAC address, motherboard and system drive serials), hashed with MD5
 * to 16 bytes and followed by an 8-byte MACTripleDES tag over that hash, all written as hex. A
 * code read from text is valid only if its last 8 bytes equal the tag recomputed over its first
 * 16, so any change to the hash or the tag fails Validate.
 */
using WelmeLio.Core.Architecture.DeviceID.DeviceId;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Encoders;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Formatters;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi;
using WelmeLio.Core.Extensions;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.ApplicationCore.Common.Local
{
    public class MachineID
    {
        private readonly string _fingerPrint;
        private readonly string _machineCode;
        private readonly bool _bValid;
        /// <summary>
        /// Serves both as the MAC key and as bytes appended to the MAC input. Its UTF-8 form must
        /// be a key length MACTripleDES accepts (16 or 24 bytes), and changing it stops every code
        /// issued earlier from validating.
        /// </summary>
        private const string TPR_CODE = "RPA~#2014#~MCHID";
        private static MachineID _machineIDLocal;

        /// <summary>
        /// On failure the code is empty and reported invalid, so callers can rely on IsValid
        /// to mean a usable ID.
        /// </summary>
        private MachineID()
        {
            try
            {
                _fingerPrint = MakeMachineIDString();
                _machineCode = Encode(_fingerPrint);
                _bValid = true;
            }
            catch(Exception)
            {
                _machineCode = string.Empty;
                _bValid = false;
            }
        }

        public MachineID(string strSource)
        {
            try {
                // Strips every character except hex digits and dashes, so spaces or braces around
                // a pasted code are ignored; FingerPrint stays null for codes built here.
                Regex rReduce = new Regex("[^0-9A-F\\-]", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                _machineCode = rReduce.Replace(strSource, string.Empty);
                _bValid = Validate(_machineCode);
            } catch(Exception) {
                _machineCode = string.Empty;
                _bValid = false;
            }
        }

        public string ID { get { return _machineCode; } }

        public string FingerPrint { get { return _fingerPrint; } }

        public bool IsValid { get { return _bValid; } }

        public static MachineID Local
        {
            get
            {
                // The instance is created once and cached even when it is invalid, so a failed
                // construction is not retried.
                lock(typeof(MachineID))
                {
                    if(_machineIDLocal == null)
                    {
                        _machineIDLocal = new MachineID();
                    }
                }
                return _machineIDLocal;
            }
        }

        public static bool Validate(string strSource)
        {
            byte[] abData = strSource.HexDecode();

            // Sixteen hash bytes plus the 8-byte tag; a code of any other length fails.
            if(abData.Length == 24)
            {
                byte[] abCheck = CreateTamper(abData, 0, 16);

                return abData.CompareBytes(abCheck, 16, 0, abCheck.Length) == 0;
            }
            return false;
        }

        private string Encode(string strSource)
        {
            MD5CryptoServiceProvider md5Pri = new MD5CryptoServiceProvider();
            byte[] abClearBytes = Encoding.UTF8.GetBytes(strSource);
            byte[] abResult = md5Pri.ComputeHash(abClearBytes);
            byte[] abTamperResults = CreateTamper(abResult, 0, abResult.Length);

            return abResult.HexEncode(2, '-') + '-' + abTamperResults.HexEncode(2, '-');
        }

        /// <summary>
        /// Both callers pass start 0, so the data is the first intLength bytes followed by the key
        /// bytes, for example 16 hash bytes plus the key; intLength is capped at the input's
        /// length.
        /// </summary>
        private static byte[] CreateTamper(byte[] abMachinID, int intStart, int intLength)
        {
            MACTripleDES macPri = new MACTripleDES();
            intLength = Math.Min(abMachinID.Length, intLength);
            byte[] abKey = Encoding.UTF8.GetBytes(TPR_CODE);
            byte[] abData = new byte[intLength + abKey.Length];

            Buffer.BlockCopy(abMachinID, 0, abData, intStart, intLength);
            Buffer.BlockCopy(abKey, 0, abData, intLength, abKey.Length);
            macPri.Key = abKey;

            return macPri.ComputeHash(abData);
        }

        private string MakeMachineIDString()
        {
            var winDevIdBuilder =
                new WelmeLio.Core.Architecture.DeviceID.DeviceId.DeviceIdBuilder()
                    .AddMachineName()
                    .OnWindows(windows => windows
                        .AddProcessorId()
                        .AddMacAddressFromWmi(true, true)
                        .AddMotherboardSerialNumber()
                        .AddSystemDriveSerialNumber()
                    );
                    winDevIdBuilder.Formatter = new StringDeviceIdFormatter(new PlainTextDeviceIdComponentEncoder());
            return winDevIdBuilder.ToString();
        }
    }
}
