/*
 * Wraps an execution-token record with its signature and a computed status. A token is built in
 * one of three ways. CreateExecutionToken clones a record, fills in an ID, signs it with a private
 * key and validates it. FromFile and FromCertificate parse the XML form and then validate.
 * Validate must run once the record and signature are in place, because Status, IsValid and
 * CompareTo all read the status it stores. SaveAs and MakeCertificate write the same XML fragment,
 * which FromCertificate reads back; the certificate can optionally be Base64 wrapped at 80
 * characters.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using WelmeLio.ApplicationCore.Common.Extensions;
using WelmeLio.ApplicationCore.Common.Licensing.Record;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;
using WelmeLio.ApplicationCore.Common.Local;



namespace WelmeLio.ApplicationCore.Common.Licensing
{
    public class ExecutionToken : System.IComparable<ExecutionToken>
    {
    ExecutionTokenRecord _lrData      = null;
    /// <summary>
    /// Stays at the enum default until Validate runs. On the parameterless-constructor path,
    /// _lrData also stays null until Storage_LoadFrom meets an ExecutionToken element.
    /// </summary>
    ExecutionTokenStatus _lsStatus    = default(ExecutionTokenStatus);
    string               _strSignature = String.Empty;



    private ExecutionToken(ExecutionTokenRecord lrData)
      {
      // Works on the result of Clone rather than on the caller's record, so the ID that Check may
      // assign goes to that object.
      _lrData   = (ExecutionTokenRecord)lrData.Clone();

      this.Check();
      }



    private ExecutionToken()
      {
      }



    public Guid ID
      {
      get
        {
        return _lrData.ID;
        }
      }



    public string ComputerID
      {
      get
        {
        return _lrData.ComputerID;
        }
      }



    public DateTimeOffset DateIssued
      {
      get
        {
        return _lrData.DateIssued;
        }
      }



    public DateTimeOffset? DateExpires
      {
      get
        {
        return _lrData.DateExpires;
        }
      }



    public ExecutionTokenStatus Status
      {
      get
        {
        return _lsStatus;
        }
      }



    public LicenseValidationStatus GetLicenseStatus(License license)
      {
      // Looks the license up by its ID in the record's license list, so a null license throws
      // before the lookup.
      return _lrData.ValidationLicenses.LicenseStatus(license.ID);
      }


    public bool IsValid()
      {
      return (_lsStatus == ExecutionTokenStatus.SignedValid);
      }



    public bool IsInDate()
      {
      // A token issued later than the current local time is out of date. A null expiry sets no
      // upper bound, and an expiry equal to now still passes, because only a strictly earlier
      // expiry fails.
      DateTimeOffset dtNow = DateTimeOffset.Now;

      if(_lrData.DateIssued > dtNow)
        return false;

      if(_lrData.DateExpires == null)
        return true;

      if(_lrData.DateExpires.Value < dtNow)
        return false;

      return true;
      }



    public override string ToString()
      {
      StringBuilder sbRet = new StringBuilder();

      sbRet.Append(_lrData.ValidationLicenses.ToString().AddSpace());
      sbRet.Append(" - ");
      sbRet.Append(this.DateIssued.Date.ToString("yyyy-MM-dd"));
      sbRet.Append(" (");
      sbRet.Append(this.Status.ToString().AddSpace());
      sbRet.Append(")");


      return sbRet.ToString();
      }



    public int CompareTo(ExecutionToken other)
      {
      // Higher status values sort first. Ties fall back to the issue day, using only the Date part
      // so tokens from the same day tie, with later days first.
      int  intRet = (int)other.Status - (int)Status;

      if(intRet == 0)
        {
        intRet      = DateTimeOffset.Compare(other._lrData.DateIssued.Date, _lrData.DateIssued.Date);
        }

      return intRet;
      }



    public void SaveAs(String strFileName)
      {
      using(StreamWriter tw = new StreamWriter(strFileName, false, Encoding.UTF8))
        {
        this.Storage_SaveTo(tw);
        }
      }



    public string MakeCertificate(bool bEncoded)
      {
      StringBuilder sb = new StringBuilder();

      using(StringWriter sw = new StringWriter(sb))
        {
        this.Storage_SaveTo(sw);
        }

      if(bEncoded == true)
        {
        Byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());

        sb.Length = 0;
        sb.Append(Convert.ToBase64String(bytes));

        // Adds a line break every 80 characters; the step is 82 to skip the two characters just
        // inserted. For 200 Base64 characters, breaks go at 80 and 162, giving lines of 80, 80 and
        // 40.
        for(int idx = 80 ;idx < sb.Length ;idx += 82)
          {
          sb.Insert(idx, "\r\n");
          }
        }

      return sb.ToString();
      }



    public static ExecutionToken CreateExecutionToken(ExecutionTokenRecord lrData, String strPrivateKey)
      {
      ExecutionToken lr = new ExecutionToken(lrData);

      // Sign must come before Validate, which checks that fresh signature and then the dates, the
      // license count and the computer ID.
      lr.Sign(strPrivateKey);
      lr.Validate();

      return lr;
      }



    public static ExecutionToken FromFile(String strFileName)
      {
      ExecutionToken lr = new ExecutionToken();

      using(FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
        using(StreamReader tr = new StreamReader(fs, Encoding.UTF8, true))
          {
          lr.Storage_LoadFrom(tr);
          }
        }

      // Errors from opening or parsing the file reach the caller here, whereas FromCertificate
      // turns them into null.
      lr.Validate();

      return lr;
      }



    public static ExecutionToken FromCertificate(String strCertificate, bool bEncoded)
      {
      ExecutionToken ecRet = null;

      // Null or empty input gives null, and so does any failure in decoding, parsing or validating
      // below.
      if(String.IsNullOrEmpty(strCertificate))
        return ecRet;

      try
        {
        if(bEncoded)
          {
          // Convert.FromBase64String skips whitespace, so the line breaks added by MakeCertificate
          // decode without trouble.
          Byte[] bytes = Convert.FromBase64String(strCertificate);

          strCertificate = Encoding.UTF8.GetString(bytes);
          }

        ecRet = new ExecutionToken();

        using(StringReader sr = new StringReader(strCertificate))
          {
          ecRet.Storage_LoadFrom(sr);
          }

        ecRet.Validate();
        }
      catch(Exception)
        {
        ecRet = null;
        }

      return ecRet;
      }



    private void Storage_SaveTo(TextWriter twTarget)
      {
      XmlWriter xw = null;

      try
        {
        XmlWriterSettings xs = new XmlWriterSettings();

        xs.Indent            = true;
        // CloseOutput false leaves the TextWriter open, since the caller's using block owns it.
        xs.CloseOutput       = false;
        xs.ConformanceLevel  = System.Xml.ConformanceLevel.Fragment;

        xw = System.Xml.XmlWriter.Create(twTarget, xs);

        xw.WriteStartElement("ExecutionToken");

        xw.WriteAttributeString("Version", _lrData.Version.ToString(CultureInfo.InvariantCulture));

        _lrData.WriteXML(xw);

        LicenseHelper.WriteEntry(xw, "Signature", _strSignature);

        xw.WriteEndElement();
        }
      finally
        {
        if(xw != null)
          {
          // Flushing in finally pushes whatever was written to the target even when writing failed
          // partway.
          xw.Flush();
          xw.Close();
          xw = null;
          }
        }
      }



    private void Storage_LoadFrom(TextReader trSource)
      {
      XmlReader xr = null;

      try
        {
        XmlReaderSettings xs = new XmlReaderSettings();

        xs.IgnoreWhitespace = true;

        xr = System.Xml.XmlReader.Create(trSource, xs);

        while (xr.Read())
          {
          switch(xr.NodeType)
            { 
            case System.Xml.XmlNodeType.Element:
              // Each ExecutionToken element replaces the record, so with several in the input the
              // last wins. With none, the record is left as it was and the signature stays empty.
              if(xr.Name == "ExecutionToken")
                {
                string strVersion = xr.GetAttribute("Version");
                int    intVersion = 0;

                // A missing or non-numeric Version leaves 0, and that is what the record
                // constructor receives.
                Int32.TryParse(strVersion, out intVersion);

                _lrData = new ExecutionTokenRecord(intVersion);

                _lrData.ReadXML(xr, out _strSignature);
                }
            break;

            case System.Xml.XmlNodeType.EndElement:
            break;

            case System.Xml.XmlNodeType.Text:
            break;
            }
          }
        }
      finally
        {
        if(xr != null)
          {
          xr.Close();
          xr = null;
          }
        }
      }



    private void Sign(String strPrivateKey)
      { 
      _strSignature = TokenHelper.CreateSignature(_lrData.Version, strPrivateKey, _lrData.MakeValidationString());
      }



    private void Validate()
      {
      // Starting from Unsigned means an empty signature ends here with no other check.
      _lsStatus = ExecutionTokenStatus.Unsigned;

      if(!String.IsNullOrEmpty(_strSignature))
        {
        if(TokenHelper.VerifySignature(_lrData.Version, _strSignature, _lrData.MakeValidationString()) == true)
          {
          _lsStatus = ExecutionTokenStatus.SignedValid;

          // A good signature is downgraded when the token is out of date or lists no licenses.
          if(this.IsInDate() == false || _lrData.ValidationLicenses.Count == 0)
            {
            _lsStatus = ExecutionTokenStatus.SignedInvalid;
            }

          // Checked last, so a computer mismatch overrides SignedInvalid. The comparison ignores
          // case and, unlike License.Validate, applies even when ComputerID is empty.
          if(String.Compare(_lrData.ComputerID, MachineID.Local.ID, StringComparison.OrdinalIgnoreCase) != 0)
            {
            _lsStatus = ExecutionTokenStatus.SignedBadComputerID;
            }
          }
        else
          {
          _lsStatus = ExecutionTokenStatus.BadSignature;
          }
        }
      }



    private void Check()
      {
      // Only an empty ID is replaced; an ID already present is kept as given.
      if(_lrData.ID == Guid.Empty)
        {
        _lrData.ID = Guid.NewGuid();
        }
      }
    }
}
