using System;
using System.Net;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
   /// <summary>
   /// Provides the result object when an error occurs
   /// </summary>
   public class ResultError : ResultBase
   {
      /// <summary>
      /// Holds the error object when a request fails
      /// </summary>
      private readonly Exception _expError;
      /// <summary>
      /// Holds the HTTP status of the responded error
      /// </summary>
      private readonly ResponseStatus _responseStatus;

      /// <summary>
      /// Called to create a new error result
      /// </summary>
      /// <param name="resourceReader">The details about the source of the content</param>
      /// <param name="expError">The request error that occured</param>
      /// <param name="responseStatus">The response from the source for the reason and status</param>
      public ResultError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus)
         : base(resourceReader)
      {
         // Both values are stored before ProcessError runs, so the error and status are readable
         // even if it finds no HTTP detail.
         _expError       = expError;
         _responseStatus = responseStatus;

         // Runs in the constructor so HTTPResult is set before the object is handed out; a derived
         // class sees it already filled.
         ProcessError(expError);
      }

      /// <summary>
      /// Returns the error object
      /// </summary>
      public Exception Error
      {
         get
         {
            return _expError;
         }
      }

      /// <summary>
      /// Returns the HTTP status from the server about the request
      /// </summary>
      public ResponseStatus Status
      {
         get
         {
            return _responseStatus;
         }
      }

      /// <summary>
      /// Used to clear any resources in use when this object is no longer needed
      /// </summary>
      protected internal virtual void OnFetchComplete()
      {
      }

      /// <summary>
      /// Used to obtain any additional valuies from an internet error exception
      /// </summary>
      /// <param name="expError">The error to be examined</param>
      protected void ProcessError(Exception expError)
      {
         // Only a WebException can carry a server response; any other error type leaves HTTPResult
         // as it was.
         WebException expWeb = expError as WebException;

         if(expWeb != null)
         {
            // Response is null when no reply arrived, such as a timeout or name lookup failure,
            // and is not an HttpWebResponse for non-HTTP schemes.
            var responseHTTP = expWeb.Response as HttpWebResponse;

            // The null-conditional keeps HTTPResult null rather than throwing when no HTTP
            // response exists, so a missing status means no server reply.
            HTTPResult = responseHTTP?.StatusCode;
         }
      }
   }
}
