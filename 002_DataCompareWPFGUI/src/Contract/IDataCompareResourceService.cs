/*
 * Service contract for resources shared across compare windows: a background processor, data
 * profiles, a file list compiler, default values and two recently used file lists. It also offers
 * calls that reload settings and default values and that start undo clean-up.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare.Model;
using DataCompare.Engine.Document.Constant;
using DataApp.Shared.Engine.FormatList;
using DataCompare.WPFGUI.Model;

namespace DataCompare.WPFGUI.Contract
{
    public interface IDataCompareResourceService : IService
    {
        Background SharedProcessor { get; }
        DataProfileCollection DataProfiles { get; }
        FileListCompiler AscociatedFiles { get; }
        ToolDefaultValues DefaultValues { get; }
        /// <summary>
        /// Locations and documents are tracked in two separate recently used collections.
        /// </summary>
        MRUFileCollection MRUFilesLocation { get;  }
        MRUFileCollection MRUFilesDocument { get;  }

        void RefreshSettings();
        void RefreshDefaultValues();
        /// <summary>
        /// documentID defaults to null, so callers may leave it out.
        /// </summary>
        void StartUndoCleanUp(string documentID = null);
    }
}
