/*
 * Collects URLs found while an HTML parser walks a document, acting as the abstract base for the
 * concrete extractors. Subclasses implement the IHTMLProcessor callbacks and use the protected
 * helpers. _Links creates the LinkCollection on first use, MakeFullURL combines a link with
 * BaseAddress, and GetContentType looks up a MIME type through an optional MIMETypeFileMap. Links
 * stays null until something is added or a collection is passed in, so callers should test
 * HaveLinks first. BaseAddress is read on every MakeFullURL call, so it should be set before
 * parsing starts.
 */
using WelmeLio.Core.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using URLHelper = WelmeLio.Core.WEB.Common.URLHelper;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
  public abstract class ResourceExtractor : IHTMLProcessor
  {
    private readonly MIMETypeFileMap _mimeTypeFileMap;
    /// <summary>
    /// One cleaner is configured in the constructor and shared with subclasses through _Cleaner.
    /// </summary>
    private readonly TextCleaner _textCleaner = new TextCleaner();
    /// <summary>
    /// Either supplied by a constructor or created lazily through _Links; null until then.
    /// </summary>
    private LinkCollection _linkCollection;
    private string _strBaseAddress;

    protected ResourceExtractor()
      : this(null, null)
    {
    }

    protected ResourceExtractor(LinkCollection linkCollection)
      : this(linkCollection, null)
    {
    }

    protected ResourceExtractor(MIMETypeFileMap mimeTypeFileMap)
      : this(null, mimeTypeFileMap)
    {
    }

    /// <summary>
    /// Both arguments may be null. With a null map, GetContentType returns null or the given
    /// default.
    /// </summary>
    protected ResourceExtractor(LinkCollection linkCollection, MIMETypeFileMap mimeTypeFileMap)
    {
      _linkCollection = linkCollection;
      _mimeTypeFileMap = mimeTypeFileMap;

      _textCleaner.DecodeInput = true;
      _textCleaner.RemoveSpaceEnds = true;
      _textCleaner.CollapseSpaceCenter = true;
    }

    public string BaseAddress
    {
      get { return _strBaseAddress; }
      // The stored value is the result of URLHelper.GetPath, so reading it back may not return the
      // exact string assigned.
      set { _strBaseAddress = URLHelper.GetPath(value); }
    }

    public LinkCollection Links
    {
      get { return _linkCollection; }
    }

    public bool HaveLinks
    {
      get { return (null != _linkCollection); }
    }

    /// <summary>
    /// Unlike Links, this never returns null, because it creates the collection on first access.
    /// </summary>
    protected LinkCollection _Links
    {
      get
      {
        CheckLinks();
        return _linkCollection;
      }
    }

    protected TextCleaner _Cleaner
    {
      get { return _textCleaner; }
    }

    #region IHTMLProcessor Members

    public abstract void OnBegin(IHTMLParser htmlParser);
    public abstract void OnEnd(IHTMLParser htmlParser);
    public abstract void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);
    public abstract void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);
    public abstract void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);
    public abstract void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);
    public abstract void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

    #endregion

    /// <summary>
    /// Clears in place rather than dropping the collection, so a collection passed to the
    /// constructor stays shared. Does nothing when no collection exists yet.
    /// </summary>
    public void ResetLinks()
    {
      if (null == _linkCollection)
        return;
      _linkCollection.Clear();
    }

    protected string MakeFullURL(string strLinkURL)
    {
      return URLHelper.MakeFullURL(_strBaseAddress, strLinkURL);
    }

    protected MIMEType GetContentType(string strLinkURL)
    {
      MIMEType mimeType = null;
      if (null != _mimeTypeFileMap)
        mimeType = _mimeTypeFileMap.FromFileName(strLinkURL);
      return mimeType;
    }

    /// <summary>
    /// Falls back to the default when there is no map or the lookup gives a null or empty type.
    /// </summary>
    protected MIMEType GetContentType(string strLinkURL, MIMEType mimeTypeDefault)
    {
      MIMEType mimeType = null;

      if (null != _mimeTypeFileMap)
        mimeType = _mimeTypeFileMap.FromFileName(strLinkURL);

      if (!MIMEType.IsNullOrEmpty(mimeType))
        return mimeType;
      return mimeTypeDefault;
    }

    private void CheckLinks()
    {
      if (null != _linkCollection)
        return;
      _linkCollection = new LinkCollection();
    }
  }
}
