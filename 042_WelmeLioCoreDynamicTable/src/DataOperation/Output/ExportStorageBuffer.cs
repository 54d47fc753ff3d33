/*
 * Collects export text in memory. OutputOpen wraps the same StringBuilder in a new StringWriter
 * and OutputClose disposes it. Result returns everything written so far; the builder is never
 * cleared, so repeated exports add to it.
 */
using System.IO;
using System.Text;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.DataOperation.Output
{
  public class ExportStorageBuffer : IExportTextStorage
  {
    private readonly StringBuilder _sbBuffer;

    private StringWriter _twOut;

    public ExportStorageBuffer( )
    {
      _sbBuffer = new StringBuilder( );
    }

    /// <summary>
    /// Null before OutputOpen and after OutputClose.
    /// </summary>
    public TextWriter Output
    {
      get { return ( _twOut ); }
    }

    public string Result
    {
      get { return ( _sbBuffer.ToString( ) ); }
    }

    public void OutputOpen( ICellSource cellSource )
    {
      _twOut = new StringWriter( _sbBuffer );
    }
    
    public virtual void OutputClose( ICellSource cellSource, bool bSucessful )
    {
      if( _twOut != null )
      {
        _twOut.Dispose( );
        _twOut = null;
      }
    }
  }//public class ExportStorageBuffer : IExportTextStorage
}
