/*
 * Wraps one FileCleanPreview in the ItemSelectSync base and adds four nullable indices for source
 * container, source profile, output container and output format. Each index setter passes its
 * backing field and the new value to the base class's SetAndNotify.
 */
using DataApp.Shared.Engine.Exchange.Model;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace DataStream.WPFGUI.WindowView.Preview.Model {
    public class ItemSourceFile : ItemSelectSync<long, FileCleanPreview> {

        public ItemSourceFile(FileCleanPreview ruleSet) : base(ruleSet) {
        }

        #region Fields

        /// <summary>
        /// All four indices start at 0 rather than null, so each holds a value until a caller
        /// assigns null.
        /// </summary>
        private int? _sourceContainerIndex = 0;
        private int? _sourceProfileIndex = 0;
        private int? _outputContainerIndex = 0; 
        private int? _outputFomratIndex = 0;        

        #endregion
        #region Properties V2 



        public int? SourceContainerIndex { get => _sourceContainerIndex; set => SetAndNotify(ref _sourceContainerIndex, value); }
        public int? SourceProfileIndex { get => _sourceProfileIndex; set => SetAndNotify(ref _sourceProfileIndex, value); }
        public int? OutputContainerIndex { get => _outputContainerIndex; set => SetAndNotify(ref _outputContainerIndex, value); }
        public int? OutputFormatIndex { get => _outputFomratIndex; set => SetAndNotify(ref _outputFomratIndex, value); }



        #endregion

    }
}
