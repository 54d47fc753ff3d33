/*
 * Converts between DateTime values and editable display text that follows .NET custom date and
 * time patterns. GetPattern turns a format choice and culture into a pattern string. Format walks
 * that pattern, renders each token through DateTime.ToString and, when given a list, records where
 * each rendered segment sits in the text. PartAt and TryGetRange map caret positions to segments
 * and back, Add steps one segment, and TryParse reads text back and merges only the fields the
 * pattern shows into the current value. All the pattern scanners handle quotes, backslash escapes
 * and the '%' single-token prefix before reading runs of format letters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace WelmeLio.Core.WPFGUI.Controls
{
    internal static class DateTimeFormatHelper
    {
        /// <summary>
        /// For Custom, an empty string falls back to short date plus short time, and a
        /// one-character string is expanded as a standard specifier. Without that expansion, Format
        /// would read "t" as the AM/PM designator rather than the short time pattern. Enum values
        /// not listed fall back to ShortDatePattern.
        /// </summary>
        public static string GetPattern(DateTimeFormat format, string formatString, CultureInfo culture)
        {
            DateTimeFormatInfo info = culture.DateTimeFormat;
            switch (format)
            {
                case DateTimeFormat.Custom:
                    if (string.IsNullOrEmpty(formatString)) return info.ShortDatePattern + " " + info.ShortTimePattern;
                    if (formatString.Length == 1) return ExpandStandard(formatString[0], info);
                    return formatString;
                case DateTimeFormat.FullDateTime: return info.LongDatePattern + " " + info.ShortTimePattern;
                case DateTimeFormat.LongDate: return info.LongDatePattern;
                case DateTimeFormat.LongTime: return info.LongTimePattern;
                case DateTimeFormat.ShortDate: return info.ShortDatePattern;
                case DateTimeFormat.ShortTime: return info.ShortTimePattern;
                case DateTimeFormat.MonthDay: return info.MonthDayPattern;
                case DateTimeFormat.RFC1123: return info.RFC1123Pattern;
                case DateTimeFormat.SortableDateTime: return info.SortableDateTimePattern;
                case DateTimeFormat.UniversalSortableDateTime: return info.UniversalSortableDateTimePattern;
                case DateTimeFormat.YearMonth: return info.YearMonthPattern;
                default: return info.ShortDatePattern;
            }
        }

        public static string Format(DateTime value, string pattern, CultureInfo culture, List<DateTimeTextPart> parts)
        {
            // Clearing first keeps every recorded Start relative to this call's output.
            if (parts != null) parts.Clear();
            DateTimeFormatInfo info = culture.DateTimeFormat;
            StringBuilder text = new StringBuilder();
            int i = 0;
            while (i < pattern.Length)
            {
                char character = pattern[i];
                if (character == '\'')
                {
                    // Quoted text is copied literally and produces no segment.
                    AppendQuoted(pattern, ref i, '\'', text);
                    continue;
                }
                if (character == '"')
                {
                    AppendQuoted(pattern, ref i, '"', text);
                    continue;
                }
                if (character == '\\')
                {
                    // A trailing backslash with nothing after it is dropped.
                    if (i + 1 < pattern.Length)
                    {
                        text.Append(pattern[i + 1]);
                        i += 2;
                    }
                    else i++;

                    continue;
                }
                // '%x' renders x as a single token. A '%' in the last position falls through and
                // is copied literally.
                if (character == '%' && i + 1 < pattern.Length)
                {
                    AppendToken(value, culture, pattern.Substring(i + 1, 1), text, parts);
                    i += 2;
                    continue;
                }
                if (character == '/')
                {
                    // Separators come from the culture here rather than from ToString, so they
                    // never become segments. For example, "dd/MM" on March 5 with a "." date
                    // separator gives "05.03", with Day at 0 length 2 and Month at 3 length 2.
                    text.Append(info.DateSeparator);
                    i++;
                    continue;
                }
                if (character == ':')
                {
                    text.Append(info.TimeSeparator);
                    i++;
                    continue;
                }
                // A run of one repeated letter forms one token. "yyyy" is a single Year segment,
                // and "MMMM" renders the month name as a single Month segment.
                if (IsFormatChar(character))
                {
                    int start = i;
                    while (i < pattern.Length && pattern[i] == character) i++;
                    AppendToken(value, culture, pattern.Substring(start, i - start), text, parts);
                    continue;
                }
                text.Append(character);
                i++;
            }
            return text.ToString();
        }

        /// <summary>
        /// True when y, M or d appears outside quotes. The letters z, K and g count as neither date
        /// nor time.
        /// </summary>
        public static bool ContainsDate(string pattern) { return Contains(pattern, true); }
        public static bool ContainsTime(string pattern) { return Contains(pattern, false); }

        /// <summary>Parses text with the display pattern first, then either preserves the current value's skipped date or time parts or fills missing edited parts from today.</summary>
        public static bool TryParse(string text, string pattern, DateTime? current, CultureInfo culture, bool allowLoose, out DateTime value)
        {
            // Whitespace-only or null text fails, leaving value at default. The exact match
            // against the display pattern is tried first, and the culture's free-form parse is
            // tried only when allowLoose is set.
            value = default(DateTime);
            if (string.IsNullOrWhiteSpace(text)) return false;
            DateTimeStyles styles = DateTimeStyles.AllowWhiteSpaces;
            DateTime parsed;
            bool success = DateTime.TryParseExact(text, pattern, culture, styles, out parsed);
            if (!success && allowLoose) success = DateTime.TryParse(text, culture, styles, out parsed);
            if (!success) return false;
            value = Merge(parsed, current, pattern);
            return true;
        }

        private static DateTime Merge(DateTime parsed, DateTime? current, string pattern)
        {
            // With no current value, a pattern showing any date token returns the parsed value
            // unchanged, while a time-only pattern is placed on today's date.
            if (current == null)
            {
                if (ContainsDate(pattern)) return parsed;
                DateTime today = DateTime.Today;
                return new DateTime(today.Year, today.Month, today.Day, parsed.Hour, parsed.Minute, parsed.Second, parsed.Millisecond);
            }
            // Each field comes from the parsed text only when the pattern shows it, and otherwise
            // from current. With pattern "HH:mm", a current value of 09:15:30 and text "17:40",
            // the result is 17:40:30 on the current value's day.
            int year = HasToken(pattern, 'y') ? parsed.Year : current.Value.Year;
            int month = HasToken(pattern, 'M') ? parsed.Month : current.Value.Month;
            int day = HasDayNumber(pattern) ? parsed.Day : current.Value.Day;
            int hour = HasHour(pattern) ? parsed.Hour : current.Value.Hour;
            int minute = HasToken(pattern, 'm') ? parsed.Minute : current.Value.Minute;
            int second = HasToken(pattern, 's') ? parsed.Second : current.Value.Second;
            int millisecond = HasFraction(pattern) ? parsed.Millisecond : current.Value.Millisecond;
            // The day is clamped because it may come from current while the month comes from the
            // text. With pattern "MMMM yyyy", a current day of 31 and February typed in, the day
            // becomes 28 or 29.
            int maximumDay = DateTime.DaysInMonth(year, month);
            if (day > maximumDay) day = maximumDay;
            return new DateTime(year, month, day, hour, minute, second, millisecond);
        }

        /// <summary>
        /// "d" and "dd" are day numbers, while "ddd" and "dddd" are weekday names and carry no day
        /// value.
        /// </summary>
        private static bool HasDayNumber(string pattern) { return HasToken(pattern, token => token[0] == 'd' && token.Length < 3); }
        private static bool HasHour(string pattern) { return HasToken(pattern, 'h') || HasToken(pattern, 'H'); }
        private static bool HasFraction(string pattern) { return HasToken(pattern, 'f') || HasToken(pattern, 'F'); }
        private static bool HasToken(string pattern, char token) { return HasToken(pattern, candidate => candidate[0] == token); }

        /// <summary>
        /// Uses the same scan as Format but produces no output. match receives the whole run, such
        /// as "MMM", and the scan stops at the first run that matches.
        /// </summary>
        private static bool HasToken(string pattern, Func<string, bool> match)
        {
            int i = 0;
            while (i < pattern.Length)
            {
                char character = pattern[i];
                if (character == '\'' || character == '"') SkipQuoted(pattern, ref i, character);
                else if (character == '\\') i += i + 1 < pattern.Length ? 2 : 1;
                else if (character == '%' && i + 1 < pattern.Length)
                {
                    if (match(pattern.Substring(i + 1, 1))) return true;
                    i += 2;
                }
                else if (IsFormatChar(character))
                {
                    int start = i;
                    while (i < pattern.Length && pattern[i] == character) i++;
                    if (match(pattern.Substring(start, i - start))) return true;
                }
                else i++;
            }
            return false;
        }

        public static DateTime Add(DateTime value, DateTimePart part, int direction, int step)
        {
            if (direction == 0) return value;
            // The direction's sign is multiplied by the step, and a step below 1 counts as 1. For
            // example, direction -1 with step 5 on Minute subtracts five minutes.
            int amount = direction * (step < 1 ? 1 : step);
            try
            {
                switch (part)
                {
                    case DateTimePart.Year: return value.AddYears(amount);
                    case DateTimePart.Month: return value.AddMonths(amount);
                    case DateTimePart.Day:
                    case DateTimePart.DayOfWeek: return value.AddDays(amount);
                    case DateTimePart.Hour: return value.AddHours(amount);
                    case DateTimePart.Minute: return value.AddMinutes(amount);
                    case DateTimePart.Second: return value.AddSeconds(amount);
                    case DateTimePart.Millisecond: return value.AddMilliseconds(amount);
                    // AmPm ignores the step and moves twelve hours per unit of direction, which
                    // flips the designator.
                    case DateTimePart.AmPm: return value.AddHours(12 * direction);
                    // None and other unlisted parts step minutes.
                    default: return value.AddMinutes(amount);
                }
            }
            catch (ArgumentOutOfRangeException) { return value; }
        }

        /// <summary>
        /// A caret inside a segment selects it. A caret just past a segment's end selects that
        /// segment, and a later match replaces an earlier one. Otherwise the first real segment is
        /// returned, or None for an empty list. In "05.03", caret 2 gives Day and caret 5 gives
        /// Month.
        /// </summary>
        public static DateTimePart PartAt(List<DateTimeTextPart> parts, int caret)
        {
            DateTimePart after = DateTimePart.None;
            DateTimePart first = DateTimePart.None;

            for (int i = 0; i < parts.Count; i++)
            {
                DateTimeTextPart item = parts[i];

                if (item.Part == DateTimePart.None || item.Length <= 0) continue;
                if (first == DateTimePart.None) first = item.Part;
                if (caret >= item.Start && caret < item.Start + item.Length) return item.Part;
                if (caret == item.Start + item.Length) after = item.Part;
            }
            return after != DateTimePart.None ? after : first;
        }

        /// <summary>
        /// Returns the earliest segment of the requested part, so a pattern with two Day runs
        /// reports the first one. When the part is absent, the outputs are zero and the result is
        /// false.
        /// </summary>
        public static bool TryGetRange(List<DateTimeTextPart> parts, DateTimePart part, out int start, out int length)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].Part == part && parts[i].Length > 0)
                {
                    start = parts[i].Start;
                    length = parts[i].Length;
                    return true;
                }
            }
            start = 0;
            length = 0;
            return false;
        }

        /// <summary>
        /// Accepts letters, digits, whitespace, the culture's separators and a fixed punctuation
        /// set, and one other character rejects the whole text. Null or empty text passes.
        /// </summary>
        public static bool IsAllowedText(string text, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(text)) return true;
            DateTimeFormatInfo info = culture.DateTimeFormat;

            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];
                if (char.IsLetterOrDigit(character) || char.IsWhiteSpace(character)) continue;
                if (ContainsChar(info.DateSeparator, character)) continue;
                if (ContainsChar(info.TimeSeparator, character)) continue;
                if (",./-:;'\"+".IndexOf(character) >= 0) continue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a one-letter standard specifier to the culture's pattern, composing 'f', 'g' and
        /// 'G' from date and time parts. Unlisted letters fall back to short date plus short time.
        /// </summary>
        private static string ExpandStandard(char specifier, DateTimeFormatInfo info)
        {
            switch (specifier)
            {
                case 'd': return info.ShortDatePattern;
                case 'D': return info.LongDatePattern;
                case 'f': return info.LongDatePattern + " " + info.ShortTimePattern;
                case 'F': return info.FullDateTimePattern;
                case 'g': return info.ShortDatePattern + " " + info.ShortTimePattern;
                case 'G': return info.ShortDatePattern + " " + info.LongTimePattern;
                case 'M':
                case 'm': return info.MonthDayPattern;
                case 't': return info.ShortTimePattern;
                case 'T': return info.LongTimePattern;
                case 'Y':
                case 'y': return info.YearMonthPattern;
                case 'R':
                case 'r': return info.RFC1123Pattern;
                case 's': return info.SortableDateTimePattern;
                case 'u': return info.UniversalSortableDateTimePattern;
                default: return info.ShortDatePattern + " " + info.ShortTimePattern;
            }
        }

        /// <summary>
        /// Only the first letter of each run is tested, and the scan returns at the first letter of
        /// the requested kind.
        /// </summary>
        private static bool Contains(string pattern, bool date)
        {
            int i = 0;
            while (i < pattern.Length)
            {
                char character = pattern[i];
                if (character == '\'' || character == '"') SkipQuoted(pattern, ref i, character);
                else if (character == '\\') i += i + 1 < pattern.Length ? 2 : 1;
                else if (character == '%' && i + 1 < pattern.Length)
                {
                    if (IsMatch(pattern[i + 1], date)) return true;
                    i += 2;
                }
                else if (IsFormatChar(character))
                {
                    if (IsMatch(character, date)) return true;
                    while (i < pattern.Length && pattern[i] == character) i++;
                }
                else i++;
            }
            return false;
        }

        private static bool IsMatch(char token, bool date)
        {
            if (date) return token == 'y' || token == 'M' || token == 'd';
            return token == 'h' || token == 'H' || token == 'm' || token == 's' || token == 't' || token == 'f' || token == 'F';
        }

        /// <summary>
        /// index enters on the opening quote and leaves just past the closing one. A doubled quote
        /// inside emits one quote, so 'it''s' yields it's. An unclosed quote copies the rest of the
        /// pattern.
        /// </summary>
        private static void AppendQuoted(string pattern, ref int index, char quote, StringBuilder text)
        {
            index++;
            while (index < pattern.Length)
            {
                if (pattern[index] == quote)
                {
                    if (index + 1 < pattern.Length && pattern[index + 1] == quote)
                    {
                        text.Append(quote);
                        index += 2;
                    }
                    else
                    {
                        index++;
                        return;
                    }
                }
                else
                {
                    text.Append(pattern[index]);
                    index++;
                }
            }
        }

        /// <summary>
        /// Advances index exactly as AppendQuoted does, so the scanners stay aligned with Format.
        /// </summary>
        private static void SkipQuoted(string pattern, ref int index, char quote)
        {
            index++;
            while (index < pattern.Length)
            {
                if (pattern[index] == quote)
                {
                    if (index + 1 < pattern.Length && pattern[index + 1] == quote) index += 2;
                    else
                    {
                        index++;
                        return;
                    }
                }
                else index++;
            }
        }

        private static void AppendToken(DateTime value, CultureInfo culture, string token, StringBuilder text, List<DateTimeTextPart> parts)
        {
            // Single letters get a '%' prefix because ToString("d") would apply the short-date
            // standard format instead of the day-of-month number.
            string rendered = token.Length == 1 ? value.ToString("%" + token, culture) : value.ToString(token, culture);
            // An empty rendering records no segment. For example, "F" renders nothing when the
            // fraction is zero.
            if (parts != null && rendered.Length > 0)
            {
                parts.Add(new DateTimeTextPart()
                {
                    Part = PartFor(token),
                    Start = text.Length,
                    Length = rendered.Length
                });
            }
            text.Append(rendered);
        }

        private static DateTimePart PartFor(string token)
        {
            switch (token[0])
            {
                case 'y': return DateTimePart.Year;
                case 'M': return DateTimePart.Month;
                case 'd': return token.Length < 3 ? DateTimePart.Day : DateTimePart.DayOfWeek;
                case 'H':
                case 'h': return DateTimePart.Hour;
                case 'm': return DateTimePart.Minute;
                case 's': return DateTimePart.Second;
                case 'F':
                case 'f': return DateTimePart.Millisecond;
                case 't': return DateTimePart.AmPm;
                // 'z', 'K' and 'g' map to None, so PartAt and TryGetRange skip them.
                default: return DateTimePart.None;
            }
        }

        /// <summary>
        /// Letters that begin a token run. Any other character is copied literally.
        /// </summary>
        private static bool IsFormatChar(char character)
        {
            switch (character)
            {
                case 'F':
                case 'H':
                case 'K':
                case 'M':
                case 'd':
                case 'f':
                case 'g':
                case 'h':
                case 'm':
                case 's':
                case 't':
                case 'y':
                case 'z': return true;
                default: return false;
            }
        }
        /// <summary>
        /// A null or empty separator matches no character.
        /// </summary>
        private static bool ContainsChar(string text, char character) { return !string.IsNullOrEmpty(text) && text.IndexOf(character) >= 0; }
    }
}
