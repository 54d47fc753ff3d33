/*
 * Extension methods on ILogTarget that turn a message string, or a ready LogMessageBuilder, into a
 * write on the target, optionally with a source, category, AdditionalInfo or exception. Each
 * method follows the same path: it returns silently on a null target, asks the target's FilterType
 * to map the requested MessageType, and stops if the result is None. Otherwise it builds or
 * converts the message with that mapped type and hands it to logTarget.Write. The requested type
 * comes from an explicit argument, a named level (Information, Activity, Warning, Error), the
 * target's own MessageFilter, or a builder's Type. No state is kept between calls, and every
 * filtering decision belongs to the target.
 */
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace WelmeLio.Core.Architecture.Logging.Extentions {
    /// <summary>
    /// Overloads differ only in which LogMessageBuilder constructor receives the optional parts and
    /// in where the requested type comes from. Keep the null check, the filter and the None check
    /// at the top of each method, so that a suppressed message never allocates a builder.
    /// </summary>
    public static class LogTargetExtensions {
        /// <summary>
        /// Applies the same test the write methods use, so a caller can skip costly formatting. Any
        /// non-None result from FilterType counts as writable, even when it differs from mtType.
        /// </summary>
        public static bool CanWrite(this ILogTarget logTarget, MessageType mtType) {
            // A null receiver is allowed because C# extension methods can be invoked on a null
            // reference; returning false spares callers their own check.
            if ( logTarget == null ) {
                return false;
            }

            // Only None is treated as a rejection; the mapped type itself is discarded here.
            return logTarget.FilterType(mtType) != MessageType.None;
        }

        /// <summary>
        /// Re-filters an already built message by its own Type and converts it with the mapped
        /// type. The type the target receives can therefore differ from lmOut.Type when FilterType
        /// remaps it.
        /// </summary>
        public static void Write(this ILogTarget logTarget, LogMessageBuilder lmOut) {
            if ( logTarget == null ) {
                return;
            }

            // The builder's Type, not a default, is what the target is asked about.
            MessageType mtModified = logTarget.FilterType(lmOut.Type);

            // Returning here, before any conversion happens, keeps a rejected message from doing
            // further work.
            if ( mtModified == MessageType.None ) {
                return;
            }

            // ToLogMessage receives mtModified, so the converted message carries the target's
            // mapped type rather than the builder's original one.
            logTarget.Write(lmOut.ToLogMessage(mtModified));
        }

        /// <summary>
        /// Without an explicit type, the requested type is the target's own MessageFilter, so the
        /// message goes out at whatever level the target is configured with, after that level
        /// passes through FilterType.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage) {
            if ( logTarget == null ) {
                return;
            }

            // Example: if MessageFilter holds Warning and FilterType returns it unchanged, the
            // builder is created with Warning; if FilterType returns None, the method ends at the
            // next check without allocating anything.
            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            // The builder is created with the mapped type, so any later check on its Type sees the
            // already filtered value.
            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            // If ILogTarget has no instance Write accepting a LogMessageBuilder, C# binds this
            // call to the builder extension overload, which reads the builder's Type and runs
            // FilterType a second time before converting.
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Same flow as the single-string overload, with strSource passed to the builder
        /// constructor ahead of the type.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Adds strCategory; the constructor receives source, category, then the mapped type.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, string strCategory) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// The caller's mtType replaces MessageFilter as the value handed to FilterType; no
        /// category is passed to the builder.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Explicit-type variant carrying both source and category; the caller's type reaches the
        /// builder only after filtering.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Explicit type but no source or category, so the builder gets only the mapped type. It
        /// matches the one-string overload except that it filters mtType instead of MessageFilter.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Like the plain string overloads, the AdditionalInfo overloads without a type argument
        /// use MessageFilter as the requested type; aiExtraInfo is passed to the builder before the
        /// type.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Both strSource and aiExtraInfo reach the builder, while the requested type still comes
        /// from MessageFilter.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Widest MessageFilter-based overload: source, category and AdditionalInfo go to the
        /// constructor in that order, followed by the mapped type.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(logTarget.MessageFilter);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Same as the source-plus-AdditionalInfo overload, except that the requested type is
        /// mtType rather than MessageFilter.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Carries every optional part plus an explicit type; the other explicit-type overloads
        /// pass a subset of these constructor arguments.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Explicit type with AdditionalInfo and no source; the constructor receives aiExtraInfo
        /// first, then the mapped type.
        /// </summary>
        public static void Write(this ILogTarget logTarget, string strMessage, AdditionalInfo aiExtraInfo, MessageType mtType) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(mtType);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// The level-named helpers fix the requested type to Information. A target whose FilterType
        /// maps Information to None drops these calls, and one that maps it to another type writes
        /// them under that type.
        /// </summary>
        public static void WriteInformation(this ILogTarget logTarget, string strMessage) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);

            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Source-only Information variant; the rest of the flow matches the plain Information
        /// helper.
        /// </summary>
        public static void WriteInformation(this ILogTarget logTarget, string strMessage, string strSource) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteInformation(this ILogTarget logTarget, string strMessage, string strSource, string strCategory) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Information with source and AdditionalInfo but no category; constructor order matches
        /// the equivalent Write overload.
        /// </summary>
        public static void WriteInformation(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteInformation(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Ignores lmOut.Type entirely: the builder is filtered as Information and converted with
        /// the mapped type. For example, a builder created as Error is written at whatever
        /// FilterType returns for Information.
        /// </summary>
        public static void WriteInformation(this ILogTarget logTarget, LogMessageBuilder lmOut) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Information);

            if ( mtModified == MessageType.None ) {
                return;
            }

            logTarget.Write(lmOut.ToLogMessage(mtModified));
        }

        /// <summary>
        /// Activity helpers mirror the Information ones; only the requested type differs.
        /// </summary>
        public static void WriteActivity(this ILogTarget logTarget, string strMessage) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteActivity(this ILogTarget logTarget, string strMessage, string strSource) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Source and category both go to the builder; the type is the filtered Activity value.
        /// </summary>
        public static void WriteActivity(this ILogTarget logTarget, string strMessage, string strSource, string strCategory) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteActivity(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteActivity(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// As with the Information variant, the builder's own Type plays no part; Activity drives
        /// both the filter and the converted type.
        /// </summary>
        public static void WriteActivity(this ILogTarget logTarget, LogMessageBuilder lmOut) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Activity);

            if ( mtModified == MessageType.None ) {
                return;
            }

            logTarget.Write(lmOut.ToLogMessage(mtModified));
        }

        /// <summary>
        /// Warning helpers follow the same pattern with MessageType.Warning as the requested type.
        /// </summary>
        public static void WriteWarning(this ILogTarget logTarget, string strMessage) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteWarning(this ILogTarget logTarget, string strMessage, string strSource) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteWarning(this ILogTarget logTarget, string strMessage, string strSource, string strCategory) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Warning with source and AdditionalInfo; the type is filtered before the builder exists.
        /// </summary>
        public static void WriteWarning(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteWarning(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Overrides the builder's type with the result of filtering Warning, whatever type the
        /// builder was created with.
        /// </summary>
        public static void WriteWarning(this ILogTarget logTarget, LogMessageBuilder lmOut) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Warning);

            if ( mtModified == MessageType.None ) {
                return;
            }

            logTarget.Write(lmOut.ToLogMessage(mtModified));
        }

        /// <summary>
        /// Error helpers request MessageType.Error; the last three overloads in the class also take
        /// an exception.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, string strMessage) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Source and category variant of the Error helper; the filtered type is passed last to the
        /// constructor.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource, string strCategory) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, AdditionalInfo aiExtraInfo) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, aiExtraInfo, mtModified);

            lmOut.Write(strMessage);
            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Converts the builder using whatever FilterType returns for Error, regardless of the
        /// builder's Type.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, LogMessageBuilder lmOut) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            logTarget.Write(lmOut.ToLogMessage(mtModified));
        }

        /// <summary>
        /// Exception overloads write the text, a separator line and then the exception into one
        /// builder, so the whole report reaches the target as a single message.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, string strMessage, System.Exception expError) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(mtModified);

            lmOut.Write(strMessage);
            // Unconditional: the separator sits between the caller's text and the exception
            // output, whatever strMessage holds.
            lmOut.WriteSeparatorLine();
            // The exception is appended last, after the text and separator.
            lmOut.WriteException(expError);

            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Adds strSource to the exception report; the order of text, separator and exception stays
        /// the same.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource, System.Exception expError) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, mtModified);

            lmOut.Write(strMessage);
            lmOut.WriteSeparatorLine();
            lmOut.WriteException(expError);

            logTarget.Write(lmOut);
        }

        /// <summary>
        /// Source and category go to the builder constructor; the exception is still appended last,
        /// after the separator.
        /// </summary>
        public static void WriteError(this ILogTarget logTarget, string strMessage, string strSource, string strCategory, System.Exception expError) {
            if ( logTarget == null ) {
                return;
            }

            MessageType mtModified = logTarget.FilterType(MessageType.Error);

            if ( mtModified == MessageType.None ) {
                return;
            }

            LogMessageBuilder lmOut = new LogMessageBuilder(strSource, strCategory, mtModified);

            lmOut.Write(strMessage);
            lmOut.WriteSeparatorLine();
            lmOut.WriteException(expError);

            // Passed as a builder, so the same Write(LogMessageBuilder) overload resolution as in
            // the non-exception overloads applies here.
            logTarget.Write(lmOut);
        }
    }
}
