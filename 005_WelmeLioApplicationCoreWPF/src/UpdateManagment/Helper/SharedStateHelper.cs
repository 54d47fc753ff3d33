using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Text.SerialObject.Shared.Output;
using WelmeLio.Core.Text.SerialObject.SerialJSON;
using SerialJSON = WelmeLio.Core.Text.SerialObject.SerialJSON;
using System;
using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper
{
  /// <summary>
  /// Helper class to keep track of if an application has checked for
  /// updates and if configured to do so, whether an install previously
  /// downloaded is ready to install.
  /// </summary>
  public static class SharedStateHelper
  {
    /// <summary>
    /// Programmer-defined state file name
    /// </summary>
    public const string STATE_FILE_NAME = "CheckState.json";

    /// <summary>
    /// Get the application shared state from previous check from the specified
    /// <paramref name="rootPath"/>.
    /// </summary>
    /// <param name="rootPath">Root path of the running application</param>
    /// <returns>
    /// An instance of <see cref="UpdateStateModel"/> parsing information
    /// written to the specific file state model.
    /// </returns>
    public static UpdateStateModel CheckState_FromFile(string rootPath)
    {
      // Get the state file
      string fileState = Path.Combine(
        rootPath, STATE_FILE_NAME);

      // Hold your state
      UpdateStateModel state = null;

      #region Principled catch

      // Any failure opening or decoding the file is swallowed, so a missing, locked or malformed
      // state file gives the same result as no file: a new default model, never null.
      try
      {
        #region General Catch

        // Create your file info and make sure it exists
        if (new FileInfo(fileState).Exists)
        {
          // The final argument lets a byte order mark override UTF-8, so a file saved with another
          // Unicode encoding and its mark still reads correctly.
          using (TextReader txR = new StreamReader(
            fileState, Encoding.UTF8, true))
          {
            // Decode the state model from the file
            state = SerialJSON.JSON.DecodeFrom<UpdateStateModel>(txR);
          }
        }

        #endregion
      }
      catch
      {
        // Do nothing on error, we'll return the state as is
      }

      #endregion

      // Return the state manager as-is
      return state ?? new UpdateStateModel();
    }

    /// <summary>
    /// Save the application shared state to the specified
    /// <paramref name="rootPath"/>.
    /// </summary>
    /// <param name="rootPath">Root path of the running application</param>
    /// <param name="sharedStateSave">State to save</param>
    public static void CheckState_ToFile(
      string rootPath, UpdateStateModel sharedStateSave)
    {
      // No saved state
      if (sharedStateSave == null) { return; }

      // Get the state file
      string fileState = Path.Combine(
        rootPath, STATE_FILE_NAME);

      // Create the output options without extensions
      OutputOptions options = new OutputOptions
      {
        UseExtensions = false
      };

      #region Principled catch

      // Write failures are swallowed, so callers get no signal that the state was not persisted;
      // the next load then returns the previous file or a default model.
      try
      {
        #region General Catch

        // write file with access to a TextWriter
        using (TextWriter txW = new StreamWriter(
          fileState, false, Encoding.UTF8))
        {
          // Encode the state to the requested file
          SerialJSON.JSON.EncodeTo(sharedStateSave, txW, options);
        }

        #endregion
      }
      catch
      { }

      #endregion
    }
   
    /// <summary>
    /// Get the update state with the arguments <paramref name="updateState"/>
    /// </summary>
    /// <param name="updateState">Current state</param>
    /// <returns>Appropriate message, "None." for <c>null</c> arguments</returns>
    public static string GetStateMessage(
      this UpdateStateModel updateState)
    {
      // Hold your StringBuilder
      StringBuilder stateMsg = new StringBuilder();

      // A null model, or a state with no case below, falls through with an empty builder and ends
      // as "None.".
      if (updateState != null)
      {
        switch (updateState.UpdateState)
        {
          case UpdateState.VersionChecking: // Checking...
            {
              stateMsg.Append("In progress.");

              return stateMsg.ToString();
            }
          // The error detail goes on its own line only when present, so an empty message yields
          // just "Failed." with no trailing newline.
          case UpdateState.OnlineError: // Error?
            {
              stateMsg.Append("Failed.");

              if (!string.IsNullOrEmpty(updateState.ErrorMessage))
              {
                stateMsg.AppendLine();

                stateMsg.Append(updateState.ErrorMessage);
              }

              return stateMsg.ToString();
            }
          case UpdateState.VersionUpToDate: // State okay
            {
              stateMsg.Append("Up to date.");

              return stateMsg.ToString();
            }
          // A null NewVersion appends nothing, giving "Version  is available." with two spaces.
          case UpdateState.VersionAvailable: // No need to install
            {
              stateMsg.Append("Version ");
              stateMsg.Append(updateState.NewVersion);
              stateMsg.Append(" is available.");

              return stateMsg.ToString();
            }
          // This short form has no case for InstallDownloading, so that state reports "None." here
          // while the product-name overload describes it.
          case UpdateState.InstallDownloaded: // Install downloaded, not ran
            {
              stateMsg.Append("Version ");
              stateMsg.Append(updateState.NewVersion);
              stateMsg.Append(" is downloaded.");

              return stateMsg.ToString();
            }
        }
      }
      
      // Make sure we have content
      if (stateMsg.Length == 0)
      {
        // Only reached on the fall-through path, since every matched case returns early.
        stateMsg.Append("None.");
      }

      return stateMsg.ToString();
    }

    /// <summary>
    /// Get the arguments <paramref name="updateState"/> with the specified
    /// <paramref name="productName"/>.
    /// </summary>
    /// <param name="updateState">Current state</param>
    /// <param name="productName">Product name</param>
    /// <returns>Appropriate message, "None." for <c>null</c> arguments</returns>
    public static string GetStateMessage(
      this UpdateStateModel updateState, string productName)
    {
      // Hold your StringBuilder
      StringBuilder stateMsg = new StringBuilder();

      // Same rules as the short overload: null or an unmatched state gives "None.", and a null
      // productName simply appends nothing.
      if (updateState != null)
      {
        switch (updateState.UpdateState)
        {
          case UpdateState.VersionChecking: // Checking...
            {
              stateMsg.Append("Checking for the latest version of ");
              stateMsg.Append(productName);
              stateMsg.Append("...");

              return stateMsg.ToString();
            }
          case UpdateState.OnlineError: // Error?
            {
              stateMsg.Append("Update check failed.");

              if (!string.IsNullOrEmpty(updateState.ErrorMessage))
              {
                stateMsg.AppendLine();

                stateMsg.Append(updateState.ErrorMessage);
              }

              return stateMsg.ToString();
            }
          case UpdateState.VersionUpToDate: // State okay
            {
              stateMsg.Append(productName);
              stateMsg.Append(" is up to date.");

              return stateMsg.ToString();
            }
          case UpdateState.VersionAvailable: // No need to install
            {
              stateMsg.Append("Version ");
              stateMsg.Append(updateState.NewVersion);
              stateMsg.Append(" of ");
              stateMsg.Append(productName);
              stateMsg.Append(" is available for download.");

              return stateMsg.ToString();
            }
          // Only this overload reports the downloading state; the single-argument one returns
          // "None." for it.
          case UpdateState.InstallDownloading:
            {
              stateMsg.Append("Version ");
              stateMsg.Append(updateState.NewVersion);
              stateMsg.Append(" of ");
              stateMsg.Append(productName);
              stateMsg.Append(" downloading.");

              return stateMsg.ToString();
            }
          // Example: NewVersion "2.1" and productName "Editor" give "Version 2.1 of Editor is
          // ready to install.".
          case UpdateState.InstallDownloaded: // Install downloaded, not ran
            {
              stateMsg.Append("Version ");
              stateMsg.Append(updateState.NewVersion);
              stateMsg.Append(" of ");
              stateMsg.Append(productName);
              stateMsg.Append(" is ready to install.");

              return stateMsg.ToString();
            }
        }
      }

      // Make sure we have content
      if (stateMsg.Length == 0)
      {
        stateMsg.Append("None.");
      }

      return stateMsg.ToString();
    }
  }
}
