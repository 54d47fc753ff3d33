using System;
using System.IO;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.IO.Bulk;

namespace WelmeLio.ApplicationCore.Common.Macro
{
    /// <summary>
    /// Moves data from legacy company and product folder names into the current folders.
    /// </summary>
    public static class SystemMaintainanceMacros
    {
        private const string OLD_COMPANY_NAME = "WelmeLio Apps";
        private const string OLD_PRODUCT_NAME = "Garridor Editor";
        private const string NEW_PRODUCT_NAME = "Garridor CSV Editor";
        /// <summary>
        /// Macro to run on an installed system convert company and file path names
        /// </summary>
        /// <param name="environmentService"></param>
        public static void MigrateCompanyName(ExecutionContextCommon environmentService)
        {
            // Only installed systems carry the legacy folders.
            if (!environmentService.IsInstalledSystem())
                return;

            DirectoryOperator dOp = new DirectoryOperator();
            // Everything is copied except .log, .htm* and .jpg files. Those are still lost when
            // Directory.Delete removes the whole old folder afterwards.
            dOp.AcceptFilter.Add("*");
            dOp.RejectFilter.Add("*.log");
            dOp.RejectFilter.Add("*.htm*");
            dOp.RejectFilter.Add("*.jpg");
            dOp.OverWrite = false;

            // if the old c:/Documents and Settings/All Users/Application Data/WelmeLio Apps/CSV Editor/ exists
            // move (copy/delete) it to c:/Documents and Settings/All Users/Application Data/Garridor CSV Editor
            try
            {
                string strOldAppData = environmentService.AppDataPath;
                // strOldAppData holds the current path. strAppData is the legacy path built from
                // it by swapping in the old company name and, below, the old product name.
                string strAppData = strOldAppData.Replace(environmentService.GetCompanyPathName(), OLD_COMPANY_NAME);

                // ensure new product name not there
                if (strAppData.IndexOf(NEW_PRODUCT_NAME, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    strAppData = strAppData.Replace(NEW_PRODUCT_NAME, OLD_PRODUCT_NAME);
                }

                if (Directory.Exists(strAppData))
                {
                    // The current folder is created first so the copy has a target.
                    Directory.CreateDirectory(strOldAppData);
                    dOp.CopyDirectory(strAppData, strOldAppData);
                    Directory.Delete(strAppData, true);
                }
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Moving app data'", "Company Name", ex);
            }

            // if the old c:/Documents and Settings/user/Application Data/WelmeLio Apps/CSV Editor/ exists
            // move (copy/delete) it to c:/Documents and Settings/user/Application Data/Garridor CSV Editor
            try
            {
                string strOldUserData = environmentService.UserDataPath;
                string strUserData = strOldUserData.Replace(environmentService.GetCompanyPathName(), OLD_COMPANY_NAME);

                if (strUserData.IndexOf(NEW_PRODUCT_NAME, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    strUserData = strUserData.Replace(NEW_PRODUCT_NAME, OLD_PRODUCT_NAME);
                }

                if (Directory.Exists(strUserData))
                {
                    Directory.CreateDirectory(strOldUserData);
                    dOp.CopyDirectory(strUserData, strOldUserData);
                    Directory.Delete(strUserData, true);
                }
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Moving user data'", "Company Name", ex);
            }


        }
    }
}
