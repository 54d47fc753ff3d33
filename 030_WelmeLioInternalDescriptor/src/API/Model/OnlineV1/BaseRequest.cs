/*
 * Shared request fields, filled at construction with the OS version, current culture's English
 * name and local time.
 */
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class BaseRequest
    {
        public string OS;
        public string Culture;
        public string LocalTime;

        protected BaseRequest()
        {
            OS = System.Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
            // The "O" round-trip format keeps full precision and the UTC offset.
            LocalTime = DateTimeOffset.Now.ToString("O");
        }
    }
}
