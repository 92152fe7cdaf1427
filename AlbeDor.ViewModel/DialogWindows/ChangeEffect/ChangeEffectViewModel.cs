/*
 * Builds the dialog where the user picks an effect for a track from three lists: built-in classic
 * effects, standard shaders and user shaders, with the shader lists supplied by the shader
 * manager. Setting SelectedItem creates a fresh effect, attaches it to a detached placeholder
 * track, shows its properties in a property grid and renders a 200x200 preview frame. While the
 * preview plays, a one-shot thread-pool timer advances the preview tick by 40 on each firing.
 * Search text and tag selections drive the filters of the two shader collection views, and a
 * background worker fills in thumbnails and tag sets after construction. Activate turns undo
 * history off and starts the preview; confirming clones the preview effect into SelectedEffect,
 * and both confirm and cancel stop the player and turn history back on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Settings;
using AlbeDor.ShaderEffects.ShaderManager;
using AlbeDor.UI.Strings;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.ChangeEffect
{
    /// <summary>
    /// The caller reads the chosen effect from SelectedEffect, which is assigned only when the user
    /// confirms and is null if no preview effect existed at that moment.
    /// </summary>
    public class ChangeEffectViewModel : BaseDialogViewModel
    {
        public const double ThumbnailWidth = 100d;
        public const double ThumbnailHeight = 100d;
        /// <summary>
        /// The same number is used as the timer delay in milliseconds and as the amount added to
        /// CurrentPreviewTick on each firing.
        /// </summary>
        private const long PreviewInterval = 40L;
        private const int PreviewWidth = 200;
        private const int PreviewHeight = 200;
        /// <summary>
        /// Search text must be longer than this, so at least three characters, before the name
        /// search overrides the tag filters.
        /// </summary>
        public const int SearchLengthThreshold = 2;
        private readonly ITreeVMFactory _treeVMFactory;
        private readonly ScenarioManager _scenarioManager;
        private readonly IShaderManager _shaderManager;
        private readonly IInteractionService _interactionService;
        private readonly ApplicationSettings _applicationSettings;
        /// <summary>
        /// Set once the standard thumbnails and tags have loaded, so later background runs (after a
        /// user-shader refresh) rebuild only the user shader data.
        /// </summary>
        private bool _standardInitCompleted;
        /// <summary>
        /// Placeholder parent for every preview effect. It is also passed to Clone and to
        /// ChangeSequenceCommand, so the edits never touch a real scenario track.
        /// </summary>
        private readonly Track _parent;
        private bool _isPreviewLoopback = true;
        [CanBeNull]
        private Notifier _currentEffectVM;
        private Effect _previewEffect;
        /// <summary>
        /// Created with no due time or period; StartPreviewPlayer and DoPreviewTimer arm it for one
        /// shot at a time.
        /// </summary>
        private readonly System.Threading.Timer _previewTimer;
        private bool _isPreviewPlaying;
        private long _currentPreviewTick;
        private long _currentPreviewDuration;
        /// <summary>
        /// Starts empty so the filters can read SearchString.Length before the user types anything.
        /// </summary>
        private string _searchString = string.Empty;
        private EffectItemViewModel _selectedItem;
        private EffectsCategoryEnum _selectedCategory;
        private PropertyGridViewModel _propertyGridVM;
        private TagsContainerViewModel _tagsStandard;
        private TagsContainerViewModel _tagsUsers;

        public ICommand ChangeEffectCommand { get; }
        public ICommand ChangeCancelCommand { get; }
        public ICommand OpenEditorCommand { get; }
        public ICommand RefreshCustomShadersCommand { get; }
        public ICommand CopyToCustomCommand { get; }
        public ICommand ToFavouriteCommand { get; }
        public CustomImageVM PreviewImageVM { get; private set; }

        public long CurrentPreviewDuration
        {
            get => _currentPreviewDuration;
            set
            {
                if (value != _currentPreviewDuration)
                {
                    _currentPreviewDuration = value;
                    NotifyPropertyChanged(nameof(CurrentPreviewDuration));
                }
            }
        }

        public long CurrentPreviewTick
        {
            get => _currentPreviewTick;
            set
            {
                if (value == _currentPreviewTick) return;
                _currentPreviewTick = value;
                NotifyPropertyChanged(nameof(CurrentPreviewTick));
                // While playing, the timer renders frames itself and then sets this property, so
                // rendering here only serves manual seeks while paused.
                if (!IsPreviewPlaying)
                {
                    UpdatePreview(value, _previewEffect);
                }
            }
        }

        public bool IsPreviewLoopback
        {
            get => _isPreviewLoopback;
            set
            {
                if (value != _isPreviewLoopback)
                {
                    _isPreviewLoopback = value;
                    NotifyPropertyChanged(nameof(IsPreviewLoopback));
                }
            }
        }

        public bool IsPreviewPlaying
        {
            get => _isPreviewPlaying;
            set
            {
                if (value != _isPreviewPlaying)
                {
                    _isPreviewPlaying = value;
                    NotifyPropertyChanged(nameof(IsPreviewPlaying));
                    // Flipping the flag starts or stops the timer, so views can bind a play toggle
                    // directly to this property.
                    UpdatePreviewPlaying();
                }
            }
        }

        public Effect SelectedEffect { get; private set; }

        public EffectItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (value == _selectedItem) return;
                _selectedItem = value;
                NotifyPropertyChanged(nameof(SelectedItem));
                // UpdateEffect must run first so that _previewEffect already holds the new effect
                // when UpdatePropertyGrid asks the factory for its view model.
                UpdateEffect();
                UpdatePropertyGrid();
            }
        }

        public EffectsCategoryEnum SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (value != _selectedCategory)
                {
                    _selectedCategory = value;
                    NotifyPropertyChanged(nameof(SelectedCategory));
                }
            }
        }

        public PropertyGridViewModel PropertyGridVM
        {
            get => _propertyGridVM;
            set
            {
                if (_propertyGridVM != value)
                {
                    _propertyGridVM = value;
                    NotifyPropertyChanged(nameof(PropertyGridVM));
                }
            }
        }

        public List<EffectItemViewModel> ClassicEffects { get; }
        public List<EffectItemViewModel> StandardShadersEffects { get; }
        public List<EffectItemViewModel> CustomShadersEffects { get; }
        public ICollectionView StandardShadersView { get; private set; }
        public ICollectionView CustomShadersView { get; private set; }

        public TagsContainerViewModel TagsStandard
        {
            get => _tagsStandard;
            set
            {
                if (value == _tagsStandard) return;
                _tagsStandard = value;
                NotifyPropertyChanged(nameof(TagsStandard));
            }
        }

        public TagsContainerViewModel TagsUsers
        {
            get => _tagsUsers;
            set
            {
                if (value == _tagsUsers) return;
                _tagsUsers = value;
                NotifyPropertyChanged(nameof(TagsUsers));
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (value == _searchString) return;
                _searchString = value;
                NotifyPropertyChanged(nameof(SearchString));
                // A long search, such as "fir", switches both tag containers to "all"; the filters
                // then match on names alone.
                if (_searchString?.Length > SearchLengthThreshold)
                {
                    TagsStandard.SelectTagAll();
                    TagsUsers.SelectTagAll();
                }
                // Both views are refreshed because the search text applies to both the standard
                // and the user shader lists.
                StandardShadersView.Refresh();
                CustomShadersView.Refresh();
            }
        }

        public ChangeEffectViewModel(ITreeVMFactory treeVmFactory,
                                     ScenarioManager scenarioManager,
                                     IShaderManager shaderManager,
                                     IInteractionService iInteractionService,
                                     ISettingsService settingsService)
        {
            _scenarioManager = scenarioManager;
            _treeVMFactory = treeVmFactory;
            _shaderManager = shaderManager;
            // The user shader path is set before RefreshCustomShaders asks the manager for user
            // shaders further down.
            shaderManager.SetUserShadersPaths(new[] { LCFileManager.UsersShadersPath });
            _interactionService = iInteractionService;
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);

            PropertyGridVM = new PropertyGridViewModel();

            // The standard container gets true and the user one gets false; only the standard
            // container's favourite selection is consulted by a filter.
            TagsStandard = new TagsContainerViewModel(true);
            TagsStandard.TagsChanged += OnStandardTagsChanged;
            TagsUsers = new TagsContainerViewModel(false);
            TagsUsers.TagsChanged += OnCustomTagsChanged;

            // A Track inside a Unit inside a ScenarioTask gives preview effects a complete parent
            // chain without belonging to any real scenario.
            _parent = new Track { Parent = new Unit { Parent = new ScenarioTask() } };
            // The timer is created unarmed; the following StopPreviewPlayer disarms it explicitly
            // and leaves IsPreviewPlaying false.
            _previewTimer = new System.Threading.Timer(DoPreviewTimer);
            StopPreviewPlayer();

            // Each classic item holds a factory and an embedded thumbnail whose resource name
            // comes from the key, e.g. "flame" becomes "flameThumbnail.png". The first entry is
            // the default selection in Activate.
            ClassicEffects = new List<EffectItemViewModel>
            {
                new ClassicEffectItemViewModel(nameof(StaticColor), () => new StaticColor()){BitmapThumbnail=GetThumbnail("static")},
                new ClassicEffectItemViewModel(nameof(Fill), () => new Fill()){BitmapThumbnail=GetThumbnail("fill")},
                new ClassicEffectItemViewModel(nameof(Gradient), () => new Gradient()){BitmapThumbnail=GetThumbnail("gradient")},
                new ClassicEffectItemViewModel(nameof(Transit), () => new Transit()){BitmapThumbnail=GetThumbnail("transition")},
                new ClassicEffectItemViewModel(nameof(Stars), () => new Stars()){BitmapThumbnail=GetThumbnail("stars")},
                new ClassicEffectItemViewModel(nameof(Flame), () => new Flame()){BitmapThumbnail=GetThumbnail("flame")},
                new ClassicEffectItemViewModel(nameof(Texture), () => new Texture()){BitmapThumbnail=GetThumbnail("texture")},
                new ClassicEffectItemViewModel(nameof(Avi), () => new Avi()){BitmapThumbnail=GetThumbnail("video")}
            };

            StandardShadersEffects = new List<EffectItemViewModel>();
            // RefreshStandardShaders appends without clearing, and in this code it is called only
            // here.
            RefreshStandardShaders();
            CustomShadersEffects = new List<EffectItemViewModel>();
            RefreshCustomShaders();

            //в фоне прогружаем теги и превью
            InitThumbnailsBackground();

            ChangeEffectCommand = new Command(DoChangeEffectCommand);
            ChangeCancelCommand = new Command(DoCancelCommand);
            OpenEditorCommand = new Command(DoOpenEditorCommand);
            RefreshCustomShadersCommand = new Command(DoRefreshCustomShadersCommand);
            CopyToCustomCommand = new Command(DoCopyToCustomCommand);
            // RelayCommand is used here because the toggle receives the clicked item as its
            // parameter.
            ToFavouriteCommand = new RelayCommand(DoToFavouriteCommand);
        }

        /// <summary>
        /// Search takes precedence, then the favourite shortcut, then the tag match. For example,
        /// with the search "glo" any standard shader whose name contains "glo" in any letter case
        /// passes, whatever its tags. Items that are not standard shaders are rejected.
        /// </summary>
        private bool ShaderViewFilter(object obj)
        {
            if (obj is StandardShaderItemViewModel item)
            {
                if (SearchString.Length > SearchLengthThreshold)
                {
                    return item.Name.Contains(SearchString, StringComparison.OrdinalIgnoreCase);
                }
                if (TagsStandard.IsFavouriteSelected && item.IsFavorite)
                {
                    return true;
                }
                return TagsStandard.HasTags(item.Tags);
            }
            return false;
        }

        /// <summary>
        /// Works like ShaderViewFilter without the favourite shortcut, and it accepts any
        /// EffectItemViewModel.
        /// </summary>
        private bool UsersShaderViewFilter(object obj)
        {
            if (obj is EffectItemViewModel item)
            {
                if (SearchString.Length > SearchLengthThreshold)
                {
                    return item.Name.Contains(SearchString, StringComparison.OrdinalIgnoreCase);
                }
                return TagsUsers.HasTags(item.Tags);
            }
            return false;
        }

        private void OnStandardTagsChanged(object sender, string e)
        {
            StandardShadersView.Refresh();
        }

        private void OnCustomTagsChanged(object sender, string e)
        {
            CustomShadersView.Refresh();
        }

        /// <summary>
        /// Runs on the worker thread. Every UI-bound change goes through a synchronous
        /// Dispatcher.Invoke, so the thumbnail rendering itself happens on the UI thread. Tags are
        /// gathered in a HashSet so that a tag shared by several shaders appears once.
        /// </summary>
        private void DoInitThumbnailsAndTags(object sender, DoWorkEventArgs e)
        {
            if (!_standardInitCompleted)
            {
                // Resetting before AddTags keeps tags from an earlier run from piling up.
                Application.Current.Dispatcher.Invoke(() => { TagsStandard.Reset(); });
                var tags = new HashSet<string>();
                foreach (var shaderEffect in StandardShadersEffects)
                {
                    foreach (var tag in shaderEffect.Tags)
                    {
                        tags.Add(tag);
                    }
                    Application.Current.Dispatcher.Invoke(() => { shaderEffect.Thumbnail = GetThumbnail(shaderEffect); });
                    // The short sleep between shaders gives the UI thread a gap between dispatcher
                    // calls.
                    System.Threading.Thread.Sleep(1);
                }
                Application.Current.Dispatcher.Invoke(() => { TagsStandard.AddTags(tags); });
                // Set only after the standard pass finishes, so the standard list is scanned once
                // per view model.
                _standardInitCompleted = true;
            }
            // The user shader pass runs on every invocation because RefreshCustomShaders may have
            // replaced the list contents.
            Application.Current.Dispatcher.Invoke(() => { TagsUsers.Reset(); });
            var customTags = new HashSet<string>();
            foreach (var shaderEffect in CustomShadersEffects)
            {
                foreach (var tag in shaderEffect.Tags)
                {
                    customTags.Add(tag);
                }
                Application.Current.Dispatcher.Invoke(() => { shaderEffect.Thumbnail = GetThumbnail(shaderEffect); });
                System.Threading.Thread.Sleep(1);
            }
            Application.Current.Dispatcher.Invoke(() => { TagsUsers.AddTags(customTags); });
        }

        /// <summary>
        /// Each call creates a new worker; it is called from the constructor and again after each
        /// user-shader refresh.
        /// </summary>
        private void InitThumbnailsBackground()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DoInitThumbnailsAndTags;
            backgroundWorker.RunWorkerCompleted += OnInitCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Unhooks both handlers and disposes the worker once it finishes.
        /// </summary>
        private void OnInitCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (sender is BackgroundWorker backgroundWorker)
            {
                backgroundWorker.DoWork -= DoInitThumbnailsAndTags;
                backgroundWorker.RunWorkerCompleted -= OnInitCompleted;
                backgroundWorker.Dispose();
            }
        }

        /// <summary>
        /// Each lambda captures its own description, so every call to Create builds a new
        /// ShaderEffect from it. The favourite flag comes from the settings list, matched by shader
        /// name.
        /// </summary>
        private void RefreshStandardShaders()
        {
            foreach (var description in _shaderManager.GetStandardShaders())
            {
                StandardShadersEffects.Add(new StandardShaderItemViewModel(description.Name, () => new ShaderEffect(description, _shaderManager.GraphicApi))
                {
                    Tags = description.Tags,
                    Filename = description.Filename,
                    SourceCode = description.SourceCode,
                    Category = EffectsCategoryEnum.StandardShaders,
                    Description = description.Description,
                    IsFavorite = _applicationSettings.FavouriteShaders.Contains(description.Name)
                });
            }
            // The default view belongs to this list instance, and its filter is attached right
            // after the list is filled.
            StandardShadersView = CollectionViewSource.GetDefaultView(StandardShadersEffects);
            StandardShadersView.Filter = ShaderViewFilter;
        }

        /// <summary>
        /// The same list instance is cleared and refilled, and then the default view is fetched
        /// again and given the filter.
        /// </summary>
        private void RefreshCustomShaders()
        {
            CustomShadersEffects.Clear();
            foreach (var description in _shaderManager.GetCustomShaders())
            {
                CustomShadersEffects.Add(new EffectItemViewModel(description.Name, () => new ShaderEffect(description, _shaderManager.GraphicApi) { IsCustom = true })
                {
                    Tags = description.Tags,
                    Filename = description.Filename,
                    SourceCode = description.SourceCode,
                    Category = EffectsCategoryEnum.UsersShaders
                });
            }
            CustomShadersView = CollectionViewSource.GetDefaultView(CustomShadersEffects);
            CustomShadersView.Filter = UsersShaderViewFilter;
        }

        /// <summary>
        /// History is switched off before the base activation. If nothing is selected yet, the
        /// first classic item is selected, which creates its effect through UpdateEffect before the
        /// player starts.
        /// </summary>
        public override void Activate()
        {
            HistoryCommandBuilder.Current.HistoryOn = false;
            base.Activate();
            SelectedItem ??= ClassicEffects[0];
            StartPreviewPlayer();
        }

        public override void Deactivate()
        {
            StopPreviewPlayer();
            base.Deactivate();
        }

        /// <summary>
        /// Detaches the Duration handler, clones the preview effect onto the placeholder track,
        /// stops playback and restores history before setting DialogResult. SelectedEffect becomes
        /// null when there is no preview effect.
        /// </summary>
        private void DoChangeEffectCommand()
        {
            if (_currentEffectVM != null)
            {
                _currentEffectVM.PropertyChanged -= OnEffectPropertyChanged;
            }
            SelectedEffect = _previewEffect?.Clone(_scenarioManager, _parent) as Effect;
            StopPreviewPlayer();
            HistoryCommandBuilder.Current.HistoryOn = true;
            DialogResult = true;
        }

        /// <summary>
        /// Performs the same cleanup as confirming, without producing an effect, and then hands
        /// over to the base CancelCommand.
        /// </summary>
        private void DoCancelCommand()
        {
            if (_currentEffectVM != null)
            {
                _currentEffectVM.PropertyChanged -= OnEffectPropertyChanged;
            }
            StopPreviewPlayer();
            HistoryCommandBuilder.Current.HistoryOn = true;
            CancelCommand.Execute(null);
        }

        /// <summary>
        /// Only user shaders can be opened. The shader file name is passed as the editor's single
        /// argument, and an error box appears if the editor executable is not found.
        /// </summary>
        private void DoOpenEditorCommand()
        {
            if (SelectedItem?.Category == EffectsCategoryEnum.UsersShaders)
            {
                if (File.Exists(LCFileManager.ShaderEditorPath))
                {
                    Process.Start(LCFileManager.ShaderEditorPath, new List<string>() { SelectedItem.Filename });
                }
                else
                {
                    _interactionService.ShowErrorBox(Resources.ShaderEditorNotFound, Resources.Error);
                }
            }
        }
        
        /// <summary>
        /// Stops playback before the lists are rebuilt, remembers the selected name, reloads the
        /// user shaders and their thumbnails, then reselects by name.
        /// </summary>
        private void DoRefreshCustomShadersCommand()
        {
            StopPreviewPlayer();
            var name = SelectedItem?.Name;
            RefreshCustomShaders();
            InitThumbnailsBackground();
            // The lookup searches only the user shaders. A selected user shader "Waves" that still
            // exists is reselected, while a selected classic "Fill" becomes null unless a user
            // shader is also named "Fill"; null clears the preview effect and the grid.
            SelectedItem = !string.IsNullOrEmpty(name) ? CustomShadersEffects.FirstOrDefault(ce => ce.Name == name) : null;
        }
        
        /// <summary>
        /// Only standard shaders can be copied. An empty result from the manager counts as failure;
        /// otherwise the returned text is shown as the second argument of the success message.
        /// </summary>
        private void DoCopyToCustomCommand()
        {
            if (SelectedItem?.Category == EffectsCategoryEnum.StandardShaders)
            {
                var text = _shaderManager.CopyToCustomShaders(SelectedItem.Filename, SelectedItem.SourceCode);
                if (string.IsNullOrEmpty(text))
                {
                    _interactionService.ShowNotification(Resources.ApplicationName, string.Format(Resources.ShaderCopyError, SelectedItem.Name), () => { }, NotificationType.Error);
                    return;
                }
                _interactionService.ShowNotification(Resources.ApplicationName, string.Format(Resources.ShaderCopied, SelectedItem.Name, text), () => { }, NotificationType.Success);
            }
        }

        /// <summary>
        /// Toggles the flag on the clicked standard shader; a new favourite goes to the front of
        /// the settings list, and an unmarked one is removed by name.
        /// </summary>
        private void DoToFavouriteCommand(object param)
        {
            if (param is StandardShaderItemViewModel classicEffect)
            {
                classicEffect.IsFavorite = !classicEffect.IsFavorite;
                if (classicEffect.IsFavorite)
                {
                    _applicationSettings.FavouriteShaders.AddToStart(classicEffect.Name);
                }
                else
                {
                    _applicationSettings.FavouriteShaders.Remove(classicEffect.Name);
                }
            }
        }

        /// <summary>
        /// The factory may return null or a view model that is not a Notifier. The old subscription
        /// is always dropped first, and the Duration handler is attached only to a Notifier.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            var viewModel = _treeVMFactory.GetViewModel(_previewEffect);
            if (_currentEffectVM != null)
            {
                _currentEffectVM.PropertyChanged -= OnEffectPropertyChanged;
                _currentEffectVM = null;
            }
            if (viewModel is Notifier notifier)
            {
                _currentEffectVM = notifier;
                _currentEffectVM.PropertyChanged += OnEffectPropertyChanged;
            }
            PropertyGridVM?.SetSelection(viewModel, VisualAppearenceTypes.EffectDialog);
        }

        private void UpdateEffect()
        {
            // The tick is reset after _previewEffect refers to the new effect, and a paused
            // preview then renders frame 0 of the new effect.
            var prevEffect = _previewEffect;
            if (SelectedItem == null)
            {
                _previewEffect = null;
            }
            else
            {
                // Each selection builds a new effect instance from the item's factory, so edits in
                // the grid never carry over to the list entry.
                var effect = SelectedItem.Create();
                effect.Parent = _parent;
                // Shaders are named after their shader, and other effects after their type, e.g.
                // "Fill".
                effect.Name = effect is ShaderEffect shaderEffect ? shaderEffect.ShaderName : effect.GetType().Name;
                // The new effect keeps the previous duration; if the user set 3000 on Fill and
                // then picks Gradient, Gradient also gets 3000. The first selection gets 10000.
                effect.TotalTicks = prevEffect?.TotalTicks ?? 10000;
                _previewEffect = effect;
                // History is forced off again before the sequence change, so replacing the effect
                // on the placeholder track at position 0 is not recorded as an undo step.
                HistoryCommandBuilder.Current.HistoryOn = false;
                HistoryCommandBuilder.Current.ChangeSequenceCommand(_parent, new Dictionary<Effect, long>() { { _previewEffect, 0 } }, prevEffect != null ? new Dictionary<Effect, long>() { { prevEffect, 0 } } : null);
            }
            CurrentPreviewTick = 0;
            if (!IsPreviewPlaying)
            {
                UpdatePreview(0, _previewEffect);
            }
        }

        /// <summary>
        /// When the user edits Duration in the grid, the new TotalTicks is copied into
        /// CurrentPreviewDuration so the preview range follows it.
        /// </summary>
        private void OnEffectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PropertyGridItems.Base.EffectVM<Effect>.Duration))
            {
                CurrentPreviewDuration = _previewEffect.TotalTicks;
            }
        }

        /// <summary>
        /// Loads an embedded PNG; an empty name or any loading exception yields null rather than an
        /// error.
        /// </summary>
        [CanBeNull]
        private BitmapImage GetThumbnail(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                name = $"{name.ToLower()}Thumbnail.png";
                try
                {
                    return UI.ResourcesEmbedded.ResourceHelper.GetResourceBitmap(name);
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Creates a throwaway effect for each item, so the thumbnail rendering never touches the
        /// preview effect.
        /// </summary>
        private static CustomImageVM GetThumbnail(EffectItemViewModel item)
        {
            return GetThumbnail(item.Create());
        }

        /// <summary>
        /// Renders a 100x100 frame at tick 5000; when no frame is available the thumbnail is null.
        /// </summary>
        private static CustomImageVM GetThumbnail(Effect effect)
        {
            effect.CanvasSize = new IntPoint((int)ThumbnailWidth, (int)ThumbnailHeight);
            if (effect.TryGetFrame(5000, out var frame))
            {
                return new CustomImageVM(frame);
            }
            return null;
        }

        private void UpdatePreviewPlaying()
        {
            if (IsPreviewPlaying)
            {
                StartPreviewPlayer();
            }
            else
            {
                StopPreviewPlayer();
            }
        }

        /// <summary>
        /// Passing -1 for both due time and period disarms the timer.
        /// </summary>
        private void StopPreviewPlayer()
        {
            IsPreviewPlaying = false;
            _previewTimer.Change(-1, -1);
        }

        /// <summary>
        /// Does nothing without an effect. A tick past the end is wrapped: tick 12000 with 10000
        /// total becomes 2000. The timer then fires once after 40 ms.
        /// </summary>
        private void StartPreviewPlayer()
        {
            if (_previewEffect == null)
            {
                return;
            }
            IsPreviewPlaying = true;
            if (CurrentPreviewTick > _previewEffect.TotalTicks)
            {
                CurrentPreviewTick %= _previewEffect.TotalTicks;
            }
            _previewTimer.Change(PreviewInterval, -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread and renders the current tick before advancing it. With
        /// looping on, 9980 + 40 = 10020 exceeds 10000 and wraps to 20; with looping off the player
        /// stops.
        /// </summary>
        private void DoPreviewTimer(object state)
        {
            // Re-arming last keeps the timer in one-shot mode, so each tick schedules the next
            // one and two callbacks never overlap even if rendering a frame takes longer than 40
            // ms.
            UpdatePreview(CurrentPreviewTick, _previewEffect);
            CurrentPreviewTick += PreviewInterval;
            // When _previewEffect is null, the lifted comparison is false, so no wrap or stop
            // happens here.
            if (CurrentPreviewTick > _previewEffect?.TotalTicks)
            {
                if (IsPreviewLoopback)
                {
                    CurrentPreviewTick %= _previewEffect.TotalTicks;
                }
                else
                {
                    StopPreviewPlayer();
                }
            }
            if (IsPreviewPlaying)
            {
                _previewTimer.Change(PreviewInterval, -1);
            }
        }

        /// <summary>
        /// The canvas size is set before every render, so frames always come out at 200x200. A
        /// failed frame clears the image, and the notification fires in both cases.
        /// </summary>
        private void UpdatePreview(long tick, Effect effect)
        {
            if (effect == null)
            {
                return;
            }
            effect.CanvasSize = new IntPoint(PreviewWidth, PreviewHeight);
            if (effect.TryGetFrame(tick, out var frame))
            {
                PreviewImageVM = new CustomImageVM(frame);
            }
            else
            {
                PreviewImageVM = null;
            }
            NotifyPropertyChanged("PreviewImageVM");
        }
    }

    /// <summary>
    /// One entry in an effect list. Create is called every time a fresh effect is needed, whether
    /// for selection or for a thumbnail. New entries start in the Classic category with no tags.
    /// </summary>
    public class EffectItemViewModel : Notifier
    {
        private string _name;
        private string _filename;
        private EffectsCategoryEnum _category;
        private CustomImageVM _thumbnail;

        public Func<Effect> Create { get; }
        public List<string> Tags { get; set; }

        public CustomImageVM Thumbnail
        {
            get => _thumbnail;
            set
            {
                _thumbnail = value;
                // No equality check here, so every assignment from the background pass notifies
                // the view.
                NotifyPropertiesChanged(nameof(Thumbnail));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        public string Description { get; set; }

        public string Filename
        {
            get => _filename;
            set
            {
                if (_filename != value)
                {
                    _filename = value;
                    NotifyPropertyChanged(nameof(Filename));
                }
            }
        }

        public EffectsCategoryEnum Category
        {
            get => _category;
            set
            {
                if (_category != value)
                {
                    _category = value;
                    NotifyPropertyChanged(nameof(Category));
                }
            }
        }

        /// <summary>
        /// Init-only, so the source is fixed when the entry is built and defaults to empty for
        /// classic items.
        /// </summary>
        public string SourceCode { get; init; }= string.Empty;

        public EffectItemViewModel(string name, Func<Effect> func)
        {
            Name = name;
            Create = func;
            Tags = new List<string>();
            Category = EffectsCategoryEnum.Classic;
        }
    }

    /// <summary>
    /// Adds the favourite flag. It is the only type that ShaderViewFilter accepts and that
    /// DoToFavouriteCommand toggles.
    /// </summary>
    public class StandardShaderItemViewModel : EffectItemViewModel
    {
        private bool _isFavourite;

        public StandardShaderItemViewModel(string name, Func<Effect> func) : base(name, func)
        {
        }

        public bool IsFavorite
        {
            get => _isFavourite;
            set
            {
                if (_isFavourite != value)
                {
                    _isFavourite = value;
                    NotifyPropertyChanged(nameof(IsFavorite));
                }
            }
        }
    }
}
