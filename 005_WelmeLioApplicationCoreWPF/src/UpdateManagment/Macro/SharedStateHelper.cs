/*
 * Keeps a shared update-check state as a UTF-8 JSON file in the application's "New Version"
 * subdirectory. Reading never returns null: a missing or unreadable file yields a default model. A
 * state still marked Started whose file was last written more than two hours ago is deleted and
 * replaced with defaults. Writing overwrites the file with the given model and does nothing for
 * null.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Macro
{
    public static class SharedStateHelper
    {
        public static readonly TimeSpan OLD_STATE_AGE = TimeSpan.FromHours(2);
        public const string STATE_FILE_NAME = "CheckState.json";
        public static UpdateShareStateModel CheckState_FromFile()
        {
            string stateFile = Path.Combine(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().MakeApplicationSubDirectory("New Version"), STATE_FILE_NAME);
            UpdateShareStateModel sharedState = null;
            TimeSpan stateAge = TimeSpan.Zero;
            try
            {
                FileInfo fileInfo = new FileInfo(stateFile);
                if (fileInfo.Exists)
                {
                    // Age comes from the file's local last-write time and stays zero when the file
                    // is absent.
                    stateAge = DateTime.Now - fileInfo.LastWriteTime;
                    // A byte order mark in the file overrides the UTF-8 default.
                    using (TextReader reader = new StreamReader(stateFile, Encoding.UTF8, true))
                    {
                        sharedState = JSON.DecodeFrom<UpdateShareStateModel>(reader);
                    }
                }
            }
            catch
            {
                // Error is supressed because this is recoverable.
            }
            if (sharedState != null)
            {
                if (sharedState.ProcessState == Constant.UpdateProcessState.Started)
                {
                    // Only a stale Started state is dropped. A file written three hours ago
                    // exceeds two hours and is discarded, while Stopped or Error states are kept
                    // at any age.
                    if (stateAge > OLD_STATE_AGE)
                    {
                        try
                        {
                            // A failed delete is ignored, and the defaults are still returned.
                            File.Delete(stateFile);
                        }
                        catch
                        {
                        }
                        sharedState = null;
                    }
                }
            }
            if (sharedState == null)
            {
                sharedState = new UpdateShareStateModel();
            }
            return sharedState;
        }
        public static void CheckState_ToFile(UpdateShareStateModel sharedStateSave)
        {
            if (sharedStateSave == null)
            {
                return;
            }
            string stateFile = Path.Combine(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().MakeApplicationSubDirectory("New Version"), STATE_FILE_NAME);
            OutputOptions outputOptions = new OutputOptions()
            {
                UseExtensions = false,
            };
            // Passing false overwrites the file instead of appending, and unlike reading, write
            // failures reach the caller.
            using (TextWriter writer = new StreamWriter(stateFile, false, Encoding.UTF8))
            {
                JSON.EncodeTo(sharedStateSave, writer, outputOptions);
            }
        }
    }
}
