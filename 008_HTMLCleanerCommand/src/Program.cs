/*
 * Converts a directory of HTML pages, plus Word documents when Word is available, into up to three
 * outputs per file: a cleaned HTML page, an extracted-content page and a plain-text file. Main
 * registers the application services, reads the command line, collects source files into a map
 * from the original path to the path to read, and then parses each file once into a document. The
 * cleaner, content and text processors are each pumped over that same document in turn. Services
 * and the log sink are registered first and always removed in the finally block, so every other
 * step runs between them.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Direct.Listener;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.IO.Bulk;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEBEngine.Helper;
using WelmeLio.Core.WEBEngine.Processor;
using WelmeLio.Windows.COMWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HTMLCleaner.Command.Services;
using HTMLCleaner.Engine.Constant;
using HTMLCleaner.Engine.Processor;
using HTMLCleaner.Engine.RuleEngine;
using HTMLCleaner.Engine.Word;

namespace HTMLCleaner.Command
{
    class Program
    {
        #region LogFile

        /// <summary>
        /// Log file opened in RegisterServices under the user data path; UnRegisterServices closes
        /// it and sets it back to null.
        /// </summary>
        private static LogFile _lfAppLog;
        private static ListenerLogging _tllfListener;

        #endregion

        #region Main Entry Point

        static void Main(string[] args)
        {
            // The first two positional entries are the source and destination directories;
            // lettered options such as /S, /C, /N, /F and /O are read by name.
            var commandLine = new CommandLineParsed(args);

            string destDirectory;

            bool isCleaner = false;
            bool isContent = false;
            bool isText = false;

            Dictionary<string, string> directoryContents;

            int fileCount = 0;

            try
            {
                RegisterServices();

                // --- Start App
                var environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

                // Fewer than two positional entries, or /?, prints usage and exits without
                // touching the file system.
                if (commandLine.Entries.Count < 2 || commandLine.HasOption("?"))
                {
                    PrintCommandArgs(environmentService);
                    return;
                }

                var sourceDirectory = commandLine.Entries[0];
                var destinationDirectory = commandLine.Entries[1];
                // Only the exact value "Yes", in any letter case, turns on sub-directory scanning;
                // any other value leaves it off.
                var scanSubDirectories = string.Equals(commandLine.GetOptionValue("S"), "Yes", StringComparison.OrdinalIgnoreCase);
                var destFileMode = ProcessDestFileMode(commandLine.GetOptionValue("F"));
                var destFileNameText = commandLine.GetOptionValue("N");
                // Each letter turns on one output independently, so "/O:pt" gives the cleaned page
                // and the text file but no content page.
                var outputMode = commandLine.GetOptionValue("O").ToUpper();

                isCleaner = outputMode.Contains("P");
                isContent = outputMode.Contains("C");
                isText = outputMode.Contains("T");

                // The cleaner file is looked up even when P is not requested; a null result only
                // stops the run when the cleaner output is wanted.
                string jobFilename = FindCleaner(environmentService, commandLine.GetOptionValue("C"));

                if (!Directory.Exists(sourceDirectory))
                {
                    Console.WriteLine("Directory '" + sourceDirectory + "' not found");
                    return;
                }

                if (isCleaner)
                {
                    if (jobFilename == null)
                    {
                        Console.WriteLine("Cleaner '" + commandLine.GetOptionValue("C") + "' not found");
                        return;
                    }

                    Console.WriteLine("Opening Cleaner '" + jobFilename + "'");
                }

                if (!isCleaner && !isContent && !isText)
                {
                    Console.WriteLine("No output options specified");
                    return;
                }

                var directoryIterator = new DirectoryIterator();
                directoryContents = new Dictionary<string, string>();
                var parser = new HTMLParser();

                // --- Scan for any doc and docx files and convert them to htm.
                if (WelmeLio.Windows.COMWrapper.Word.Instance.IsAvailable())
                {
                    // Converted documents are cached under the temp data path in a WordCache
                    // sub-directory.
                    var wordCache = new WordCache(environmentService.TempDataPath + "\\WordCache");
                    Console.WriteLine("Scanning files (Word)");

                    try
                    {
                        wordCache.WordStart();

                        // Keys are the original .doc/.docx paths, so destination folders and names
                        // come from the Word file, while values are the converted files that are
                        // actually read; Add throws on a repeated key, and the outer catch would
                        // then end the whole run.
                        foreach (var entry in directoryIterator.Execute(sourceDirectory, DirectoryIterator.FileType.Everything, "*.doc*", scanSubDirectories))
                        {
                            Console.WriteLine("Converting " + entry.Name);

                            var fileName = wordCache.ProcessDocument(entry.Name, entry.Name);
                            directoryContents.Add(entry.Name, fileName);
                        }
                    }
                    finally
                    {
                        // Runs in finally so Word is stopped even when a conversion throws.
                        wordCache.WordStop();
                    }

                }

                Console.WriteLine("Scanning files (HTML)");

                foreach (var entry in directoryIterator.Execute(sourceDirectory, DirectoryIterator.FileType.Everything, "*.htm*", scanSubDirectories))
                {
                    Console.WriteLine("Adding " + entry.Name);
                    // HTML files map to themselves because they are read directly.
                    directoryContents.Add(entry.Name, entry.Name);
                }

                SourceCleaner cleaner = null;
                HTMLFormatter formatterCleaner = null;
                FilterCleaner filterCleaner = null;

                ExtractorContent extractorContent = null;
                HTMLFormatter formatterContent = null;

                ExtractorText extractorText = null;

                if (isCleaner)
                {
                    // The cleaner rules are loaded once and the same processor and formatter are
                    // reused for every file; only the writer target changes per file.
                    var jobRules = Cleaner.FromFile(jobFilename);

                    ApplyJobVariables(jobRules, commandLine);

                    var processor = jobRules.GetProcessor();

                    formatterCleaner = new HTMLFormatter();
                    // The filter writes through the formatter, and the RemoveEmpty and
                    // RemoveComments settings are copied from the cleaner's own formatting
                    // options.
                    filterCleaner = new FilterCleaner(new FileDisplayProcessor(formatterCleaner));
                    filterCleaner.RemoveEmpty = processor.FormattingOptions.RemoveEmpty;
                    filterCleaner.RemoveComments = processor.FormattingOptions.RemoveComments;

                    cleaner = new SourceCleaner(processor, filterCleaner);
                }

                if (isContent)
                {
                    formatterContent = new HTMLFormatter();
                    // Content extraction always removes empty elements and comments and renders
                    // with the basic style, whatever the cleaner settings are.
                    extractorContent = new ExtractorContent(
                        new FilterCleaner(
                            new HTMLStructure(formatterContent, HTMLStyles.GetBasicStyle)
                        ) { RemoveEmpty = true, RemoveComments = true }
                    );
                }

                if (isText)
                    extractorText = new ExtractorText();

                // --- Process files
                foreach (KeyValuePair<string, string> entry in directoryContents)
                {
                    // Per-file failures are caught here so one bad file is reported and the loop
                    // moves on; fileCount then counts only the files that succeeded.
                    try
                    {
                        // Creates the mirrored sub-directory under the destination before any
                        // output file is opened in it.
                        destDirectory = MakeDestDirClean(sourceDirectory, destinationDirectory, entry.Key);

                        Console.Write("Processing '" + entry.Value + "' -> '" + destDirectory + "'");

                        Directory.CreateDirectory(destDirectory);

                        using (var fileStream = new FileStream(entry.Value, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            // The encoding is detected from the stream with UTF-8 as the fallback,
                            // and the reader below decodes with it.
                            var encoding = HTMLFileHelper.DetectEncoding(fileStream, Encoding.UTF8);

                            var document = new HTMLDocument();
                            // The document is built once per file by the parse below; the iterator
                            // created over it is reused by every output step.
                            var builder = new HTMLDocumentBuilder(document);

                            var iterator = new HTMLNodeIterator(document);

                            using (var metaAnalyse = new MetaContentAnalyser(builder))
                            {
                                var finder = new HTMLElementCheck(builder);

                                using (var streamReader = new StreamReader(fileStream, encoding))
                                {
                                    // A single parse pass feeds the builder through the finder and
                                    // also runs the tag-count and size meta processors, with a
                                    // callback that always returns true.
                                    parser.ProcessSource(streamReader, new IHTMLProcessor[]{
                                            new MetaContentTagCount(),
                                            new MetaContentSize(),
                                            finder
                                        },
                                        () => true
                                    );
                                }
                            }

                            // --- Clean

                            if (isCleaner)
                            {
                                // An empty mode suffix means the cleaned page keeps the plain
                                // adjusted name, for example page.htm, whereas the content and
                                // text outputs get "-content" and "-text".
                                destDirectory = MakeDestFileClean(sourceDirectory, destinationDirectory, destFileMode, destFileNameText, entry.Key, string.Empty, "htm");

                                using (var outputWriter = new StreamWriter(destDirectory, false, Encoding.UTF8))
                                {
                                    // The shared formatter must be pointed at this file's writer
                                    // before pumping, or output would go to the previous file's
                                    // writer.
                                    formatterCleaner.SetTarget(outputWriter);

                                    // Each output follows the order OnBegin, pump the whole
                                    // iterator, OnEnd, all inside the writer's using block so the
                                    // file is flushed and closed afterwards.
                                    cleaner.OnBegin(iterator);
                                    iterator.PumpProcessor(cleaner, () => true);
                                    cleaner.OnEnd(iterator);
                                }
                            }

                            if (isContent)
                            {
                                destDirectory = MakeDestFileClean(sourceDirectory, destinationDirectory, destFileMode, destFileNameText, entry.Key, "content", "htm");

                                using (var outputWriter = new StreamWriter(destDirectory, false, Encoding.UTF8))
                                {
                                    formatterContent.SetTarget(outputWriter);
                                    extractorContent.OnBegin(iterator);
                                    iterator.PumpProcessor(extractorContent, () => true);
                                    extractorContent.OnEnd(iterator);
                                }
                            }

                            if (isText)
                            {
                                destDirectory = MakeDestFileClean(sourceDirectory, destinationDirectory, destFileMode, destFileNameText, entry.Key, "text", "txt");

                                using (var outputWriter = new StreamWriter(destDirectory, false, Encoding.UTF8))
                                {
                                    // The text extractor writes directly to its own target rather
                                    // than through a formatter.
                                    extractorText.SetTarget(outputWriter);
                                    extractorText.OnBegin(iterator);
                                    iterator.PumpProcessor(extractorText, () => true);
                                    extractorText.OnEnd(iterator);
                                }
                            }
                        }

                        fileCount++;

                        Console.WriteLine(" - DONE");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(" - ERROR");
                        Console.Write("\t");
                        Console.WriteLine(e.Message);
                    }
                }

                // The total is the number of collected files, so the gap between the two numbers
                // is the count that failed.
                Console.WriteLine(string.Format("Complete - {0} of {1} files processed", fileCount, directoryContents.Count));
            }
            catch (Exception e)
            {
                // Failures outside the per-file loop, such as a repeated key or a bad cleaner
                // file, are printed in full and end the run.
                Console.WriteLine(e);
            }
            finally
            {
                UnRegisterServices();
            }
        }
        #endregion

        #region Private Functions

        // --- Cleaner file is stored in Cleaners directory with .cleaner extension.
        private static string FindCleaner(IAppEnvironmentService environmentService, string cleanerName)
        {
            // Cleaners are looked up by name as "<name>.cleaner" in the Cleaners user
            // sub-directory; null means no such file exists.
            string cleanerPathname = Path.Combine(environmentService.MakeUserSubDirectory("Cleaners"), cleanerName + ".cleaner");

            if (File.Exists(cleanerPathname))
                return cleanerPathname;

            return null;
        }

        static void ApplyJobVariables(Cleaner jobRules, CommandLineParsed cmdLine)
        {
            var optionCount = cmdLine.OptionCount;
        }

        static HTMLCleaner.Engine.Constant.DestFileMode ProcessDestFileMode(string paramDestFileMode)
        {
            if (!string.IsNullOrEmpty(paramDestFileMode))
            {
                // Matching is case-insensitive: PREFIX maps to MakeClean and SUFFIX to MakeDirty,
                // and anything else, including "Source", or a missing or empty value gives
                // KeepSame.
                switch (paramDestFileMode.ToUpper())
                {
                    case "PREFIX":
                        return DestFileMode.MakeClean;
                    case "SUFFIX":
                        return DestFileMode.MakeDirty;
                    default:
                        return DestFileMode.KeepSame;
                }
            }
            return DestFileMode.KeepSame;
        }

        static void PrintCommandArgs(IAppEnvironmentService environmentService)
        {
            Console.Write("'");
            Console.Write(environmentService.ExeName.ToUpper());
            Console.WriteLine("' usage:");
            Console.WriteLine();
            Console.Write(environmentService.ExeName.ToUpper());
            Console.Write(" [Source Directory] [Dest Directory] /S:{Yes|No} /C:{Cleaner name} /N:{Dest filename adjustment} /F:{Source|Prefix|Suffix}");
            Console.WriteLine();
            Console.WriteLine("  [Source Directory]\t\tThe location of the files to process.");
            Console.WriteLine("  [Dest Directory]\t\tThe location in which to place the processed files.");
            Console.WriteLine("  /O:{P|C|T}\t\tOne or more output options - P: Cleaner processed, C: content, T: text.");
            Console.WriteLine("  /C:{Cleaner name}\t\tThe name of the HTML Cleaner to apply.");
            Console.WriteLine("  /S:{Yes|No}\t\t\tScan the source sub directories.");
            Console.WriteLine("  /F:{Source|Prefix|Suffix}\tThe adjustment to make to the source filename.");
            Console.WriteLine("  /N:{Dest filename adjustment}\tThe text to use when adjusting the source filename.");
        }

        // --- If the source file paths are c:\SOURCE\subdir1 and c:\SOURCE\subdir1\file1.txt,
        //     and base paths are c:\SOURCE and c:\DEST then this function will return	
        //     c:\DEST\subdir1.
        static string MakeDestDirClean(string paramSourceDirectory, string paramDestDirectory, string filePath)
        {
            // Keeps only the relative folder part of filePath, between the source root and the
            // file name, and appends it to the destination; filePath must begin with the source
            // directory or the Substring offsets are wrong.
            var strBuffer = new StringBuilder();

            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string extensionWithDot = Path.GetExtension(filePath);

            // Trailing separators are trimmed so that "c:\SOURCE" and "c:\SOURCE\" both give
            // length 9, and the relative part then starts with a separator.
            int sourceLength = paramSourceDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;
            string directory = filePath.Substring(sourceLength, filePath.Length - sourceLength - filenameWithoutExtension.Length - extensionWithDot.Length);

            strBuffer.Append(paramDestDirectory);
            strBuffer.Append(directory);

            return strBuffer.ToString();
        }

        private static string MakeDestFileClean(string paramSourceDirectory, string paramDestDirectory, DestFileMode paramDestFileMode, string paramDestFileNameText, string filePath, string outMode, string extension)
        {
            // Builds the full output path in the form dest + relative folder + [prefix text] +
            // file name + [suffix text] + [-mode] + [.extension].
            var strBuffer = new StringBuilder();

            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string extensionWithDot = Path.GetExtension(filePath);

            int sourceLength = paramSourceDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;
            // For source "c:\SOURCE", file "c:\SOURCE\sub\page.htm" (length 22): 22 - 9 - 4
            // ("page") - 4 (".htm") = 5, so the substring is "\sub\".
            string directory = filePath.Substring(sourceLength, filePath.Length - sourceLength - filenameWithoutExtension.Length - extensionWithDot.Length);

            strBuffer.Append(paramDestDirectory);
            strBuffer.Append(directory);

            // With dest "c:\DEST", MakeClean, /N:x_ and mode "content", the result is
            // "c:\DEST\sub\x_page-content.htm"; with MakeDirty it is
            // "c:\DEST\sub\page_x-content.htm".
            if (paramDestFileMode == DestFileMode.MakeClean)
                strBuffer.Append(paramDestFileNameText);

            strBuffer.Append(filenameWithoutExtension);

            if (paramDestFileMode == DestFileMode.MakeDirty)
                strBuffer.Append(paramDestFileNameText);

            // A null or empty mode adds no "-" part, and a null or empty extension adds no dot.
            if (!string.IsNullOrEmpty(outMode))
            {
                strBuffer.Append("-");
                strBuffer.Append(outMode);
            }

            if (!string.IsNullOrEmpty(extension))
            {
                strBuffer.Append(".");
                strBuffer.Append(extension);
            }

            return strBuffer.ToString();
        }

        /// <summary>
        /// Must run before anything calls Locate, since Main looks up IAppEnvironmentService right
        /// after this call and the log file path depends on it.
        /// </summary>
        private static void RegisterServices()
        {
            // --- Setup specific services
            ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductDataCleanerService>(false);

            // --- Common App Services
            ZoneApplication.Current.Services.RegisterService<IAppFacilitiesService, WelmeLio.ApplicationCore.Boot.Services.AppFacilitiesService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, WelmeLio.ApplicationCore.Boot.Services.AppEnvironmentLocalService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppOnlineService, WelmeLio.ApplicationCore.Boot.Services.AppOnlineService>(false);

            // --- Logging
            _lfAppLog = new LogFile(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath);
            // Routes errors, warnings, information and debug traces to the log file, each with
            // call stack, timestamp and thread ID.
            AppLog.Output.Sinks.Add(new LogFileSink((MessageType.Error | MessageType.Warning | MessageType.Information | MessageType.DebugTrace),
                                (AdditionalInfo.CallStack | AdditionalInfo.TimeStamp | AdditionalInfo.ThreadID), _lfAppLog));
        }

        private static void UnRegisterServices()
        {
            // Sinks are cleared before the log file is closed so that no sink is still holding it.
            AppLog.Output.Sinks.Clear(true);

            // The null check covers a RegisterServices call that threw before the log file was
            // created.
            if (!(_lfAppLog is null))
            {
                _lfAppLog.Close();
                _lfAppLog = null;
            }

            // Removes the same four services that RegisterServices added.
            ZoneApplication.Current.Services.Remove<IAppProductService>();
            ZoneApplication.Current.Services.Remove<IAppFacilitiesService>();
            ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
            ZoneApplication.Current.Services.Remove<IAppOnlineService>();
        }

        #endregion
    }
}
