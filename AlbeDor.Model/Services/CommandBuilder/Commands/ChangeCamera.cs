/*
 * Records a change of a camera's To and From vectors and its CameraTypes value; Execute applies
 * the new three values and Undo applies the captured old ones. CommandChangesProject returns false
 * for this command.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Numerics;



namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeCamera : IAppCommand, IGroupable
    {
        private readonly Camera _camera;
        private readonly Vector3 _oldTo;
        private readonly Vector3 _oldFrom;
        private readonly CameraTypes _oldType;
        private readonly bool _changeTo;
        private readonly bool _changeFrom;
        private readonly bool _changeType;

        private CameraTypes _newType;
        private Vector3 _newFrom;
        private Vector3 _newTo;

        public ChangeCamera(Camera camera, Vector3 newTo, Vector3 newFrom, CameraTypes newType)
        {
            DisplayName = Resources.Cmd_ChangeCamera;
            _camera = camera;

            _newTo = newTo;
            _oldTo = camera.To;

            _newFrom = newFrom;
            _oldFrom = camera.From;

            _newType = newType;
            _oldType = camera.Type;

            // Each flag is true when the new value equals the camera's current one. For example, a
            // new From with the same To and type gives _changeTo true, _changeFrom false and
            // _changeType true.
            _changeTo = newTo == _oldTo;
            _changeFrom = newFrom == _oldFrom;
            _changeType = newType == _oldType;
        }

        public bool CommandChangesProject => false;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _camera.To = _newTo;
            _camera.From = _newFrom;
            _camera.Type = _newType;
        }

        public void Undo()
        {
            _camera.To = _oldTo;
            _camera.From = _oldFrom;
            _camera.Type = _oldType;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            if ((command as ChangeCamera) is not { } cmd || cmd._camera.Id != _camera.Id)
                return false;

            // Merges only commands on the same camera whose three flags match exactly.
            return _changeTo == cmd._changeTo && _changeType == cmd._changeType && _changeFrom == cmd._changeFrom;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            // The direct cast throws InvalidCastException for any other command type, so this
            // method relies on CanGroupWithPrevious having returned true first.
            var cmd = (ChangeCamera)command;

            _newTo = cmd._newTo;
            _newFrom = cmd._newFrom;
            _newType = cmd._newType;
        }
    }
}
