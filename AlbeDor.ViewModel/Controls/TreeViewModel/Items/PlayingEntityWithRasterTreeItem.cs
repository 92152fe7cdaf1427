/*
 * Shows a playing entity that carries a raster, listing the raster's name as Info and posting an
 * Info notification whenever RasterChanged fires.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.Enums;
using System;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 图片
    /// </summary>
    public class PlayingEntityWithRasterTreeItem : PlayingEntityTreeItem
    {
        private PlayingEntityWithRaster _model;

        public PlayingEntityWithRasterTreeItem(PlayingEntityWithRaster obj, TreeIcons icon, FilterType filterType) : base(obj, icon, filterType)
        {
            _model = obj;
            _model.RasterChanged += OnRasterChanged;
        }

        private void OnRasterChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Info));
        }
        public override string Info
        {
            get
            {
                // Info is empty after teardown, while the entity uses its parent's raster, or when
                // it has no raster of its own.
                if (_model == null || _model.UseParentRaster || _model.Raster == null)
                {
                    return string.Empty;
                }
                return _model.Raster.DisplayName;
            }
        }
        public override void UnsubscribeFromAllEvents()
        {
            // Detaches before calling base, which then runs the duration and parent teardown in
            // PlayingEntityTreeItem.
            _model.RasterChanged -= OnRasterChanged;
            _model = null;
            base.UnsubscribeFromAllEvents();
        }
    }
}
