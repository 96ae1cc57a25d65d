/*
 * Holds the bindable state of a media watermark panel: whether to watermark, privacy, size and a
 * selected watermark name. Each property setter raises a change notification only when the value
 * actually differs. The edit command suspends file sync through a controller taken from the work
 * item's services, if one is found. It then opens the watermark editor dialog on the media image.
 * On confirmation it saves the edited options and turns watermarking on. Sync is resumed
 * afterwards even if the editor throws.
 */
using System.Collections.Generic;
using FTM.Data.Commands.Watermark;
using FTM.Data.NextDB.Managers;
using FTM.Shared.Commands;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Controls.Watermark;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;

namespace FTM.Shared.Controls.WatermarkMediaPanel
{
    public class WatermarkMediaPanelVm : ViewModelBase
    {
        private readonly IDbWatermarkManager _manager;
        private readonly WorkItem _workItem;

        private int _selectedWatermarkIndex;
        public IList<string> WatermarkNames { get; } = new List<string>();

        private bool _useWatermark;
        private bool _isMediaPrivate;
        /// <summary>
        /// Starts true, unlike the other flags, which default to false.
        /// </summary>
        private bool _isWatermarkEnable = true;
        private int _height;
        private int _width;

        public WatermarkMediaPanelVm(IDbWatermarkManager watermarkManager, WorkItem workItem, bool useWatermark)
        {
            _manager = watermarkManager;
            _useWatermark = useWatermark;
            _workItem = workItem;

            // Index 0 is the manager's default name and index 1 the new-watermark entry, so
            // SelectedWatermarkIndex starting at 0 selects the default name.
            WatermarkNames.Add(_manager.DefaultWatermarkName);
            WatermarkNames.Add(GlobalStrings.NewWatermark);

            CommandEditWatermark = new RelayCommand(EditWatermark);
        }

        private void EditWatermark()
        {
            // With no work item, no services or no registered controller, the chain yields null
            // and the editor still runs without suspending sync.
            var fileSyncController = _workItem?.Services?.Get<IFileSyncJaltalorCloudServiceController>();

            try
            {
                fileSyncController?.SuspendSync();
                RunWatermarkEditor();
            }
            finally
            {
                // Runs in finally so sync resumes even when the editor or the save throws.
                fileSyncController?.ResumeSync();
            }
        }

        private void RunWatermarkEditor()
        {
            // Builds the editor from the options returned for a null name and an image loaded from
            // MediaImagePath, which must be set before the command runs.
            var vm = new WatermarkEditorVm(
                _manager.NextDB.DbWatermarkManager.GetWatermarkOptionsByName(null),
                ImageUtils.ImageFromFile(MediaImagePath));

            var window = new WatermarkEditor { DataContext = vm };

            // A cancelled or closed dialog (false or null) returns without saving and leaves
            // UseWatermark unchanged.
            if (window.ShowDialog() != true) return;

            // The save runs inside the using scope of a user-owned edit command, which is disposed
            // right after the save.
            using (new CommandEditWatermark(CommandOwner.User, null, CommandOperationType.Edit))
            {
                _manager.NextDB.DbWatermarkManager.SaveWatermark(null, vm.CurrentWatermarkOptions);
            }
            // Set through the property so bindings get a PropertyChanged notification when the
            // flag was previously false.
            UseWatermark = true;
        }

        public int SelectedWatermarkIndex
        {
            get { return _selectedWatermarkIndex; }
            set
            {
                if (_selectedWatermarkIndex != value)
                {
                    _selectedWatermarkIndex = value;
                    RaisePropertyChanged(nameof(SelectedWatermarkIndex));
                }
            }
        }

        public bool UseWatermark
        {
            get { return _useWatermark; }
            set
            {
                if (_useWatermark != value)
                {
                    _useWatermark = value;
                    RaisePropertyChanged(nameof(UseWatermark));
                }
            }
        }

        public bool IsMediaPrivate
        {
            get { return _isMediaPrivate; }
            set
            {
                if (_isMediaPrivate != value)
                {
                    _isMediaPrivate = value;
                    RaisePropertyChanged(nameof(IsMediaPrivate));
                }
            }
        }

        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(nameof(Height));
                }
            }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(nameof(Width));
                }
            }
        }

        public bool IsWatermarkEnable
        {
            get { return _isWatermarkEnable; }
            set
            {
                if (_isWatermarkEnable != value)
                {
                    _isWatermarkEnable = value;
                    RaisePropertyChanged(nameof(IsWatermarkEnable));
                }
            }
        }

        public string MediaImagePath { get; set; }

        /// <summary>
        /// Bounds-checked so an out-of-range index yields null instead of throwing: with the two
        /// seeded names, index 1 gives the new-watermark entry, while index 2 or -1 gives null.
        /// </summary>
        public string SelectedWatermarkName => _selectedWatermarkIndex < WatermarkNames.Count && _selectedWatermarkIndex >= 0
            ? WatermarkNames[_selectedWatermarkIndex] : null;

        public RelayCommand CommandEditWatermark { get; }
    }
}
