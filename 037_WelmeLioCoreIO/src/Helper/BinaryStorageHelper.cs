/*
 * Adds BinaryReader and BinaryWriter extension methods that serialise dates, offsets, GUIDs,
 * nullable numbers and strings in a fixed layout. Each Write overload has a matching Read method.
 * Because the stream records no type information, a value must be read back with the method that
 * matches how it was written. Nullable values are written as a Boolean presence flag, followed by
 * the value only when it is present.
 */
using System;
using System.IO;

namespace WelmeLio.Core.IO.Helper
{
    public static class BinaryStorageHelper
    {
        #region Reader

        public static DateTime ReadDateTime(this BinaryReader reader)
        {
            // Only Ticks are stored, so DateTimeKind is lost and values read back as Unspecified.
            long lnTicks = reader.ReadInt64();
            return new DateTime(lnTicks);
        }

        public static void Write(this BinaryWriter writer, DateTime value)
        {
            writer.Write(value.Ticks);
        }

        public static DateTime? ReadNullableDateTime(this BinaryReader reader)
        {
            bool bHasValue = reader.ReadBoolean();
            if (!bHasValue) return null;
            long lnTicks = reader.ReadInt64();
            return new DateTime(lnTicks);
        }

        public static void Write(this BinaryWriter writer, DateTime? value)
        {
            bool bHasValue = value.HasValue;
            writer.Write(bHasValue);
            if (bHasValue) writer.Write(value.Value.Ticks);
        }

        public static DateTimeOffset ReadDateTimeOffset(this BinaryReader reader)
        {
            long lnTicks = reader.ReadInt64();
            // The ticks are DateTimeOffset.Ticks, the clock time at that offset. The offset
            // follows them as whole minutes in an Int16.
            short shOffsetMinutes = reader.ReadInt16();

            return new DateTimeOffset(lnTicks, TimeSpan.FromMinutes(shOffsetMinutes));
        }

        public static void Write(this BinaryWriter writer,
                                    DateTimeOffset value)
        {
            writer.Write(value.Ticks);
            // Writes 8 bytes of ticks and then 2 bytes of offset minutes, so an offset of +05:30
            // is stored as 330.
            writer.Write((short)value.Offset.TotalMinutes);
        }

        public static DateTimeOffset? ReadNullableDateTimeOffset(this BinaryReader reader)
        {
            bool bHasValue = reader.ReadBoolean();
            if (!bHasValue) return null;

            long lnTicks = reader.ReadInt64();
            short shOffsetMinutes = reader.ReadInt16();

            return new DateTimeOffset(lnTicks,
                TimeSpan.FromMinutes(shOffsetMinutes));
        }

        public static void Write(this BinaryWriter writer,
                                    DateTimeOffset? value)
        {
            bool bHasValue = value.HasValue;
            writer.Write(bHasValue);

            if (bHasValue)
            {
                writer.Write(value.Value.Ticks);
                writer.Write((short)value.Value.Offset.TotalMinutes);
            }
        }

        public static void Write(this BinaryWriter writer, Guid value)
        {
            // Writes the 16 bytes of Guid.ToByteArray with no length prefix.
            byte[] bGuid = value.ToByteArray();
            writer.Write(bGuid, 0, bGuid.Length);
        }

        public static Guid ReadGuid(this BinaryReader reader)
        {
            byte[] bGuid = Guid.Empty.ToByteArray();
            // At the end of the stream Read may return fewer than 16 bytes, and any unfilled bytes
            // keep their initial zero values.
            reader.Read(bGuid, 0, bGuid.Length);

            return new Guid(bGuid);
        }

        public static int? ReadNullableInt(this BinaryReader reader)
        {
            bool bHasValue = reader.ReadBoolean();
            if (!bHasValue) return null;
            return reader.ReadInt32();
        }

        public static void Write(this BinaryWriter writer, int? value)
        {
            bool bHasValue = value.HasValue;
            writer.Write(bHasValue);
            if (bHasValue) writer.Write(value.Value);
        }

        public static long? ReadNullableLong(this BinaryReader reader)
        {
            bool bHasValue = reader.ReadBoolean();
            if (!bHasValue) return null;
            return reader.ReadInt64();
        }

        public static void Write(this BinaryWriter writer, long? value)
        {
            bool bHasValue = value.HasValue;
            writer.Write(bHasValue);
            if (bHasValue) writer.Write(value.Value);
        }

        public static void WriteEmpty(this BinaryWriter writer, string value)
        {
            // Null is written as an empty length-prefixed string.
            if (String.IsNullOrEmpty(value))
                writer.Write(String.Empty);
            else
                writer.Write(value);
        }

        public static string ReadStringEmpty(this BinaryReader reader)
        {
            string strValue = reader.ReadString();
            // An empty string reads back as null, so null and "" both round-trip to null.
            if (!String.IsNullOrEmpty(strValue)) return strValue;
            return null;
        }

        #endregion
    }
}
