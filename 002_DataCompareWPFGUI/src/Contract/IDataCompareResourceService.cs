using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Base.Architecture;
using WelmeLio.Core.Base.TextEdit;
using WelmeLio.Core.Base.ValueState;
using WelmeLio.Core.Collections.Trees.Model.Events;
using WelmeLio.Core.Mathematics;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Types;
using WelmeLio.Core.WEB.WebToken;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.TextEditor.Text.Engine;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Engine;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.GridCell.Model;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Internal.Descriptor.Registration;
using DataCompare.Engine.Actions.Data.Replace.Model;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Actions.Data.Search.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.Configuration;
using DataCompare.Engine.Database;
using DataCompare.Engine.Database.Connection.Model;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare.Model;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.Format.Model;
using DataCompare.Engine.Document.RecentFiles;
using DataCompare.Engine.Document.StoreAccess;
using DataCompare.Engine.Document.StoreTable.Model;
using DataCompare.Engine.DocumentDataSource.Model;
using WelmeLio.Core.TextTable.Storage.Store.StorageAccess.StorageAccessor.Model;
using WelmeLio.Core.TextTable.Transposer.TransposerAccess.StreamWriter.Model;
using WelmeLio.Core.TextTable.Transposer.TransposerAccess.TransposerReader.Model;
using DataCompare.Engine.DocumentOpen.Model;
using DataApp.Shared.Engine.ExchangeEdit.Format;
using DataApp.Shared.Engine.ExchangeEdit.Storage;
using DataCompare.Engine.Document.StoreAccess.Document.Constant;
using DataCompare.Engine.Document.StoreAccess.Document.Operation.Constant;
using DataCompare.Engine.Document.StoreAccess.Document.Table.Element.Schema.Record.Field.Constant;
using DataApp.Shared.Engine.ExchangeEdit.File.Model.Format.Csv;
using DataApp.Shared.Engine.ExchangeEdit.File.Model.Format.Excel;
using DataApp.Shared.Engine.ExchangeEdit.File.Model.Format.Fixed;
using DataApp.Shared.Engine.FormatList;
using DataSource.DbFactory.Model;
using WelmeLio.Core.TextTable.Transposer.TransposerAccess;
using WelmeLio.Core.IO.BaseFile;
using WelmeLio.Core.TextTable.Storage.Store.StoreConnection.Model;
using DataCompare.WPFGUI.Model;

namespace DataCompare.WPFGUI.Contract
{
    /// <summary>
    /// Service for resources shared across the whole application: the background processor, data
    /// profiles, associated files, default values and the recent-file lists.
    /// </summary>
    public interface IDataCompareResourceService : IService
    {
        Background SharedProcessor { get; }
        DataProfileCollection DataProfiles { get; }
        /// <summary>
        /// The member name is spelled this way in the interface; callers must use it exactly as
        /// written.
        /// </summary>
        FileListCompiler AscociatedFiles { get; }
        ToolDefaultValues DefaultValues { get; }
        /// <summary>
        /// Two separate recent-file lists: one for folder locations and one for documents.
        /// </summary>
        MRUFileCollection MRUFilesLocation { get;  }
        MRUFileCollection MRUFilesDocument { get;  }

        /// <summary>
        /// Reloads settings, kept apart from the reload of default values.
        /// </summary>
        void RefreshSettings();
        void RefreshDefaultValues();
        /// <summary>
        /// A null documentID is the default, used when no single document is named.
        /// </summary>
        void StartUndoCleanUp(string documentID = null);
    }
}
