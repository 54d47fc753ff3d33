/*
 * Sends an error report for the given license to the product's web service and returns the
 * service's reply. The request is filled from the license, the running product version, and the
 * caller's reply address and notes, then posted as XML.
 */
using System;
using WelmeLio.Core.API.Common;
using WelmeLio.Core.Common;
using WelmeLio.Core.WEB.Resource;
using WelmeLio.Product.Descriptor.Online;
using WelmeLio.ApplicationCore.Common.ErrorHandlers;
using WelmeLio.Core.Common.Environment;

namespace WelmeLio.ApplicationCore.Common.Product
{
  public class FeedbackTransport
  {
    public static
    ErrorResponse PostError(License licCurrent, ErrorReport errorReport, string strReplyEmail, string strAdditionalInfo)
    {
      XmlCall xclReporter = null;

      // Post Error
      ErrorPost errPost;

      errPost = new ErrorPost();
      errPost.ProductCode = licCurrent.ProductCode;
      errPost.LicenseID = licCurrent.ID.ToString();
      errPost.CurrentVersion = ExecutionContextCommon.Current.ProductVersion;
      errPost.Type = "Error";
      errPost.Email = strReplyEmail;
      errPost.AdditionalInfo = strAdditionalInfo;
      // The error ID hashes the stack trace, or the message when there is no stack trace, so
      // repeated reports of the same failure get the same ID.
      errPost.ErrorID = Identifier.CreateMD5Hash(string.IsNullOrEmpty(errorReport.Error.StackTrace) ? errorReport.Error.Message : errorReport.Error.StackTrace, false);
      errPost.Report = errorReport.GetEncodedBody(true);


      ErrorResponse errResp;

      string strCall;

      strCall = licCurrent.MakeProductWEBCallURL("PostError.ashx", true);

      xclReporter = new XmlCall(5000);
      
      errResp = xclReporter.Execute<ErrorPost, ErrorResponse>(strCall, errPost);

      return errResp;

    } // PostError    
  } // FeedbackTransport
} // WelmeLio.ApplicationCore.Common.Product
