using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace WelmeLio.ApplicationCore.Common.Product
{
  public class TokenSupplierVersion
  {
    //------------
    private
    Assembly m_assEntry;

    private
    string m_strName = string.Empty;

    private
    string m_strVersion = string.Empty;

    private
    string m_strAuthor = string.Empty;

    private
    string m_strProse = string.Empty;
    //------------

    public TokenSupplierVersion()
    {
      // The entry assembly is the executable that started the process, so these values describe
      // that program rather than this library.
      m_assEntry = Assembly.GetEntryAssembly();

      if (m_assEntry.Location != null)
      {
        // http://stackoverflow.com/questions/909555/how-can-i-get-the-assemblys-last-write-time

        FileVersionInfo fvi;

        fvi = FileVersionInfo.GetVersionInfo(m_assEntry.Location);

        m_strName = fvi.ProductName;
        m_strVersion = fvi.ProductVersion;
        m_strAuthor = fvi.CompanyName;
        m_strProse = fvi.LegalCopyright.Trim();

        if (m_strProse.Length > 0)
          m_strProse += "\n\n";

        m_strProse += fvi.Comments.Trim();
      } // if
      
    } // TokenSupplierVersion

    // http://www.codeproject.com/Reference/585/List-of-Predefined-Tokens


    public string Name
    {
      get
      {
        return m_strName;
      }
    } // Name

    public string Version
    {
      get
      {
        return m_strVersion;
      }
    } // Version
    
    public string Author
    {
      get
      {
        return m_strAuthor;
      } 
    } // Author

    public string Prose
    {
      get
      {
        return m_strProse;
      } 
    } // Prose

    public string AssemblyTitle
    {
      get
      {
        // Get all Title attributes on this assembly
        object[] attributes = m_assEntry.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        // The first title attribute is used only when its title is non-empty. Otherwise the title
        // falls back to the code base's file name without its extension, so a code base ending in
        // App.exe gives App.
        if (attributes.Length > 0)
        {
          AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                if (titleAttribute.Title != "")
            return titleAttribute.Title;
        }
        return Path.GetFileNameWithoutExtension(m_assEntry.CodeBase);
      }
    }

    public string AssemblyVersion
    {
      get
      {
        // Unlike Version, which comes from the file's version resource, this is the version
        // recorded in the assembly's name.
        return m_assEntry.GetName().Version.ToString();
      }
    }

    public string AssemblyDescription
    {
      get
      {
        object[] attributes = m_assEntry.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((AssemblyDescriptionAttribute)attributes[0]).Description;
      }
    }
    public string AssemblyProduct
    {
      get
      {
        object[] attributes = m_assEntry.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((AssemblyProductAttribute)attributes[0]).Product;
      }
    }
    public string AssemblyCopyright
    {
      get
      {
        object[] attributes = m_assEntry.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }
    public string AssemblyCompany
    {
      get
      {
        object[] attributes = m_assEntry.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((AssemblyCompanyAttribute)attributes[0]).Company;
      }
    }
    
  } // TokenSupplierVersion
} // WelmeLio.ApplicationCore.Common.Product
