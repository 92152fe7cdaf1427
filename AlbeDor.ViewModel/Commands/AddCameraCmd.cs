/*
 * Creates a camera through the scene manager and records adding and selecting it as one undoable
 * step.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands
{
    class AddCameraCmd : CustomCommand
    {
        private readonly SceneManager _sceneManager;

        public AddCameraCmd(SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }
        public override void Execute(object parameter)
        {
            var camera = _sceneManager.GenerateCamera();
            // OpenContainer and CloseContainer bracket the add and select calls, so both land in a
            // single history entry named by Resources.AddCamera.
            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.AddSceneObjects(camera);
            HistoryCommandBuilder.Current.SelectObjects([camera], false);
            HistoryCommandBuilder.Current.CloseContainer(Resources.AddCamera);
        }
    }
}
