/*
 * Records an edit of an Avi effect's file name, frame range and fit-to-raster flag so the edit can
 * be applied and reverted. The constructor takes the effect's current values as the old state and
 * the arguments as the new state. Execute writes all four new values and Undo writes all four old
 * ones. IsCorrect reports whether any value differs, and grouping lets a run of frame edits on one
 * effect collapse into one command.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AviEffectChanged : IAppCommand, IGroupable
    {
        private readonly Avi _effect;
        private readonly string _oldFileName;
        private readonly int _oldFromFrame;
        private readonly int _oldToFrame;
        private readonly bool _fromFrameChanged;
        private readonly bool _toFrameChanged;
        private readonly bool _oldFitToRaster;

        private bool _newFitToRaster;
        private string _newFileName;
        private int _newFromFrame;
        private int _newToFrame;

        public AviEffectChanged(Avi effect, string fileName, int fromFrame, int toFrame, bool fitToRaster)
        {
            DisplayName = string.Format(Resources.Cmd_AviEffectChanged, effect.Name);
            _effect = effect;

            // Null file names become empty strings on both sides, so null versus empty does not
            // count as a change.
            _oldFileName = effect.FileName ?? String.Empty;
            _newFileName = fileName ?? String.Empty;
            _oldFromFrame = effect.FromFrame;
            _newFromFrame = fromFrame;
            _oldToFrame = effect.ToFrame;
            _newToFrame = toFrame;
            _oldFitToRaster = effect.FitToRaster;
            _newFitToRaster = fitToRaster;

            var fileNameChanged = _oldFileName != _newFileName;
            var fitToRasterChanged = _oldFitToRaster != _newFitToRaster;
            _fromFrameChanged = _oldFromFrame != _newFromFrame;
            _toFrameChanged = _oldToFrame != _newToFrame;

            // False when all four values equal the effect's current ones, for example when the
            // same file, frames 0 to 100 and the same flag are passed again.
            IsCorrect = fileNameChanged || _fromFrameChanged ||  _toFrameChanged || fitToRasterChanged;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public bool IsCorrect { get; }

        public void Execute()
        {
            _effect.FileName = _newFileName;
            _effect.FromFrame = _newFromFrame;
            _effect.ToFrame = _newToFrame;
            _effect.FitToRaster = _newFitToRaster;
        }

        public void Undo()
        {
            _effect.FileName = _oldFileName;
            _effect.FromFrame = _oldFromFrame;
            _effect.ToFrame = _oldToFrame;
            _effect.FitToRaster = _oldFitToRaster;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            if ((command as AviEffectChanged) is not {} cmd || cmd._effect.Id != _effect.Id)
                return false;

            // Merges only when both commands changed FromFrame, or both changed ToFrame. A command
            // that changes only the file name or the flag never merges, even on the same effect.
            return (_fromFrameChanged && cmd._fromFrameChanged) || (_toFrameChanged && cmd._toFrameChanged);
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            if (command is AviEffectChanged cmd)
            {
                // Takes all four new values from the other command but keeps this command's old
                // values, so Undo still returns to this command's starting state.
                _newFileName = cmd._newFileName;
                _newFromFrame = cmd._newFromFrame;
                _newToFrame = cmd._newToFrame;
                _newFitToRaster = cmd._newFitToRaster; 
            }
        }
    }
}
