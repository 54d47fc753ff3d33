/*
 * Declares an abstract ResultFetch subclass that only passes its resource reader to the base
 * constructor, inheriting every hook and both timestamps unchanged.
 */
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    public abstract class ResultFetchText : ResultFetch
    {
        protected ResultFetchText(IResourceReader resourceReader) : base(resourceReader)
        {}
    }

}
