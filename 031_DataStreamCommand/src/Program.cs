/*
 * Command-line entry point that runs a job file. It registers services and logging, loads the job,
 * applies command-line variables to it, opens the enabled cleaners, discovers the files, and
 * checks them for conflicts. It then queues and runs one clean task per file and prints each
 * result. Files are processed only when no conflicts are found; otherwise only the conflict count
 * is printed. Outside Full license mode, only the first three discovered files are used. Services
 * are removed and the log is closed in a finally block, so this happens on every exit, including
 * early returns and exceptions.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.Exchange.Model;
using DataStream.Command.Contract;
using DataStream.Command.Model;
using DataStream.Command.Services;
using DataStream.Engine.Actions.Process;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Scripting.Script;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Services;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Direct.Listener;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Parsing.Splitter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace DataStream.Command
{
    class Program
    {
        /// <summary>
        /// Set in RegisterServices and read after the job is loaded to decide the Lite file limit.
        /// </summary>
        private static IAppLicenseService _licenseService;
        private static LogFile _lfAppLog;
        private static ListenerLogging _tllfListener;

        static void Main(string[] args)
        {
            CommandLineParsed cmdLine = new CommandLineParsed(args);
            bool isLite = true;
            JobRules jobRules = null;
            List<DataCleanRules> cleaners = new List<DataCleanRules>();
            DescriptorConflictCheck conflictCheck = new DescriptorConflictCheck();
            NewLineSplitter messageSplitter = new NewLineSplitter();

            try
            {
                // Registration comes first so that printing usage, loading the job and checking
                // the license can all locate the services they need.
                RegisterServices();

                // The first positional entry is the job path, and /Name:Value options are treated
                // as job variables.
                if ((cmdLine.Entries.Count < 1) || cmdLine.HasOption("?"))
                {
                    PrintCommandArgs();
                    return;
                }

                string jobPath = FindJob(cmdLine.Entries[0]);
                if (jobPath == null)
                {
                    Console.WriteLine($"Job '{cmdLine.Entries[0]}' not found");
                    return;
                }

                Console.WriteLine($"Opening Job '{jobPath}'");
                jobRules = JobRules.FromFile(jobPath);
                ApplyJobVariables(jobRules, cmdLine);

                // A reference may be embedded or external, and disabled references are skipped. An
                // external cleaner that cannot be found is reported and skipped, and the run
                // continues without it.
                foreach (CleanerReference cleanerReference in jobRules.CleanerReferences.Where((cref) => cref.Enabled))
                {
                    CleanerReferenceEmbedded cleanerReferenceEmbedded = cleanerReference as CleanerReferenceEmbedded;
                    if (cleanerReferenceEmbedded != null)
                    {
                        cleaners.Add(cleanerReferenceEmbedded.Open());
                        Console.WriteLine($"Opening embedded Cleaner");
                    }

                    CleanerReferenceExternal cleanerReferenceExternal = cleanerReference as CleanerReferenceExternal;
                    if (cleanerReferenceExternal != null)
                    {
                        string cleanerFile = FindCleaner(jobRules, cleanerReferenceExternal);
                        if (cleanerFile == null)
                        {
                            Console.WriteLine($"Could not fine Cleaner '{cleanerReferenceExternal.FileName}'");
                            continue;
                        }
                        Console.WriteLine($"Opening Cleaner '{cleanerFile}'");
                        cleaners.Add(DataCleanRules.FromFile(cleanerFile));
                    }
                }

                // The executor is built from whatever cleaners were opened, including none.
                DataCleanExecutor cleanerExecutor = cleaners.CreateExecutor();

                JobExecutor jobExecutor = jobRules.CreateExecutor( new JobEnvironment() );
                isLite = _licenseService.ApplicationMode != ApplicationMode.Full;

                Console.WriteLine($"Discovering files for '{jobRules.FileName}'");
                if (isLite)
                {
                    Console.WriteLine($" - maximum {3} files for Lite version");
                }

                List<DescriptorPair> descriptorList = GetDescriptors(jobExecutor);

                // The conflict check receives the same list that gets processed, after any Lite
                // truncation, so files beyond the limit can never cause a conflict.
                var fileCleanItems = conflictCheck.ProcessTasks
                (
                    isLite ? descriptorList.Take(3) : descriptorList, 
                    (pair) => new FileCleanItem(pair)
                ).ToList();

                // Any single conflict stops the whole job, not just the pairs that clash.
                if (!conflictCheck.HasConflicts())
                {
                    using (JobExecuteManager jobExecuteManager = new JobExecuteManager())
                    {
                        foreach (FileCleanItem fileCleanItem in fileCleanItems)
                        {
                            fileCleanItem.QueueTask(jobExecuteManager, cleanerExecutor);
                        }

                        if (cleaners.Count == 0)
                        {
                            Console.WriteLine($"Processing {jobExecuteManager.TasksQueued} files for '{jobRules.FileName}'");
                        }
                        else
                        {
                            Console.WriteLine($"Processing {jobExecuteManager.TasksQueued} files for '{jobRules.FileName}' with Cleaners '{String.Join(", ", cleaners.Select((cref) => cref.Name))}'");
                        }

                        jobExecuteManager.StartProcessing();

                        // Polls every 150 ms until the manager is no longer active; the manager is
                        // disposed only after this loop ends.
                        while (jobExecuteManager.IsActive())
                        {
                            Thread.Sleep(150);
                        }
                    }

                    // Messages can span several lines, so they are split and continuation lines
                    // get an extra indent below the target name.
                    Console.WriteLine($"Processed {fileCleanItems.Count} files:");
                    
                    foreach (FileCleanItem fileCleanItem in fileCleanItems)
                    {
                        int rowNum = 0;
                        Console.Write($"\t{fileCleanItem.TargetName} - ");
                        foreach (string messageLine in messageSplitter.Split(fileCleanItem.Message))
                        {
                            if (rowNum > 0)
                            {
                                Console.Write("\t\t");
                            }
                            Console.WriteLine(messageLine);
                            rowNum++;
                        }
                    }
                }
                else
                {
                    Console.WriteLine($"Cannot complete the Job because there are {conflictCheck.ConflictCount} file conflicts");
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including a job file that cannot be read, is printed instead of
                // rethrown, and cleanup still runs.
                Console.WriteLine(ex);
            }
            finally
            {
                UnRegisterServices();
            }
        }

        /// <summary>
        /// Runs the descriptor-creation action through the messenger with the job executor and
        /// returns the source/target pairs it produced.
        /// </summary>
        private static List<DescriptorPair> GetDescriptors(JobExecutor jobExecutor)
        {
            CreateJobDescriptorsParams createParams = new CreateJobDescriptorsParams
            {
                ProcessorExecutor = jobExecutor
            };

            CreateJobDescriptorsResult createResult = Messenger.Run<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(createParams);

            return createResult.DescriptorList;
        }

        /// <summary>
        /// A file with the same name in the current directory takes priority over the path as
        /// given: 'jobs/a.job' resolves to './a.job' if that file exists. Returns null when neither
        /// file exists.
        /// </summary>
        private static string FindJob(string fileName)
        {
            string localFile = Path.GetFileName(fileName);
            string workingFile = Path.Combine(Environment.CurrentDirectory, localFile);
            if (File.Exists(workingFile))
            {
                return workingFile;
            }

            if (File.Exists(fileName))
            {
                return fileName;
            }

            return null;
        }

        /// <summary>
        /// Searches in this order: the path as stored, the current directory, the job file's
        /// folder, then the user's Cleaners subdirectory. Returns null if none of them exists.
        /// </summary>
        private static string FindCleaner(JobRules jobRules, CleanerReferenceExternal cleanerReference)
        {
            if (File.Exists(cleanerReference.FileName))
            {
                return cleanerReference.FileName;
            }

            // Located before the search starts, but used only for the last location checked.
            IAppEnvironmentService environment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            
            string localFile = Path.GetFileName(cleanerReference.FileName);
            string workingFile = Path.Combine(Environment.CurrentDirectory, localFile);
            if (File.Exists(workingFile))
            {
                return workingFile;
            }

            workingFile = $"{jobRules.FilePath}{Path.DirectorySeparatorChar}{localFile}";
            if (File.Exists(workingFile))
            {
                return workingFile;
            }

            workingFile = $"{environment.MakeUserSubDirectory("Cleaners")}{Path.DirectorySeparatorChar}{localFile}";
            if (File.Exists(workingFile))
            {
                return workingFile;
            }

            return null;
        }

        private static void ApplyJobVariables(JobRules jobRules, CommandLineParsed cmdLine)
        {
            // With no options, nothing is applied or printed. The message compares how many
            // variables were applied with how many options were given.
            if (cmdLine.OptionCount > 0)
            {
                int variablesApplied = ScriptJob.ApplyVariables(jobRules, cmdLine.AllOptions());
                Console.WriteLine($"{variablesApplied} of {cmdLine.OptionCount} variables applied");
            }
        }

        private static void PrintCommandArgs()
        {
            IAppEnvironmentService environment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

            Console.Write("'");
            Console.Write(environment.ExeName.ToUpper());
            Console.WriteLine("' usage:");
            Console.WriteLine();

            Console.Write(environment.ExeName.ToUpper());
            Console.Write(" [Job Path] /{Name}:{Value} /{Name}:{Value} ...");
            Console.WriteLine();

            Console.WriteLine("  [Job Path]\t\tThe location of the Job file to execute.");
            Console.WriteLine("  /{Name}:{Value}\tList of variables to apply to the Job before execution.");
        }

        /// <summary>
        /// Services are registered before logging is set up, because the log file location comes
        /// from the environment service.
        /// </summary>
        private static void RegisterServices()
        {
            ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductDataStreamService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppLicenseService, AppLicenseService>(false);
            ZoneApplication.Current.Services.RegisterService<IAppOnlineService, AppOnlineService>(false);

            // Additional services required by the application
            ZoneApplication.Current.Services.RegisterService<IDataStreamResourceService, DataStreamResourceService>(false);

            _lfAppLog = new LogFile(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath);

            // Captures all message types, with call-stack information, into the log file.
            AppLog.Output.Sinks.Add(new LogFileSink(MessageType.All, AdditionalInfo.CallStack, _lfAppLog));

            _licenseService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();
        }

        private static void UnRegisterServices()
        {
            // Clear out all of the listeners.
            AppLog.Output.Sinks.Clear(true);

            // Close the physical log file.
            if (_lfAppLog != null)
            {
                _lfAppLog.Close();
                _lfAppLog = null;
            }

            // Remove the services.
            ZoneApplication.Current.Services.Remove<IAppProductService>();
            ZoneApplication.Current.Services.Remove<IAppFacilitiesService>();
            ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
            ZoneApplication.Current.Services.Remove<IAppLicenseService>();
            ZoneApplication.Current.Services.Remove<IAppOnlineService>();
        }
    }
}
