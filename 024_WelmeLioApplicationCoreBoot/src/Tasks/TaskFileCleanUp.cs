using System;
using System.IO;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
namespace WelmeLio.ApplicationCore.Boot.Tasks
	{
	///<summary>
	///Message for file clean up
	///</summary>
	public class FileCleanUpMessage
		{
		///<summary>DirectoryPath either complete path or filters will be applied
		///</summary>
		public String DirectoryPath { get; set; }
		///<summary>File search mask
		///</summary>
		public String FileFilterMask { get; set; }
		/// <summary>Number of days of files to keep
		/// </summary>
		public Int32 DaysToKeep { get; set; }
		}

	///<summary>
	///file clean up reply
	///</summary>
	public class FileCleanUpReply
		{
		///<summary>DirectoryPath either complete path or filters will be applied
		///</summary>
		public String DirectoryPath { get; set; }
		///<summary>Files removed
		///</summary>
		public Int32 FilesRemoved { get; set; }
		}

	///<summary>
	///File clean up handling
	///</summary>
	///<remarks>
	///removes files from a directory that are older than the retention period.
	///</remarks>
	public class TaskFileCleanUp : IAsynAction<FileCleanUpMessage, FileCleanUpReply>
		{

		///<summary>Constructor TaskFileCleanUp
		///</summary>
		public TaskFileCleanUp()
			{ }

		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Initialise(Monitor<FileCleanUpMessage, FileCleanUpReply> monitor)
			{ }

		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Execute(Monitor<FileCleanUpMessage, FileCleanUpReply> monitor)
			{
			// The reply is created before the scan so the directory path and a zero count are
			// returned even when the directory is missing.
			monitor.Result = new FileCleanUpReply();
			monitor.Result.DirectoryPath = monitor.Parameter.DirectoryPath;
			RemoveOldFiles(monitor);
			}

		///<see cref="IAsynAction{TMessage, TReply}"/>
		public void Abandon()
			{ }
		
		///<summary>
		///remove files from directory using filter settings
		///</summary>
		public void RemoveOldFiles(Monitor<FileCleanUpMessage, FileCleanUpReply> monitor)
			{
			String[] astrFiles;

			// A missing directory is not an error; nothing is removed and FilesRemoved stays 0.
			if (Directory.Exists(monitor.Parameter.DirectoryPath))
				{
				// With no mask every file in the directory is scanned; subdirectories are not
				// searched.
				if (String.IsNullOrEmpty(monitor.Parameter.FileFilterMask))
					astrFiles = Directory.GetFiles(monitor.Parameter.DirectoryPath);
				else
					astrFiles = Directory.GetFiles(monitor.Parameter.DirectoryPath, monitor.Parameter.FileFilterMask);

				// DaysToKeep of 0 removes every file with an earlier creation time; a negative
				// value removes all files.
				TimeSpan timeRentionPeriod = TimeSpan.FromDays(monitor.Parameter.DaysToKeep);
				DateTime timeNow = DateTime.Now;
				DateTime timeCreation = new DateTime();
				foreach (String strFile in astrFiles)
					{
					// Checked before each file so an abandoned task stops part-way, keeping the
					// count of files already deleted.
					if (monitor.Running == false) break;

					timeCreation = System.IO.File.GetCreationTime(strFile);
					// Age is measured from creation time, not last write, in local time; with 30
					// days, a file created 31 days ago is deleted.
					if (timeNow - timeCreation > timeRentionPeriod)
						{
						try
							{
							System.IO.File.Delete(strFile);
							monitor.Result.FilesRemoved++;
							}
						catch
							{	}
						}
					}
				}
			}
		}
	}
