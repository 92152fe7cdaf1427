/*
 * Menu commands as an enumeration that starts at None = 0, with each later member one higher in
 * declaration order. It covers windows, undo and redo, deletion, saving and clipboard actions, the
 * translate, rotate and scale tools, clustering, project commands, and active-viewport commands.
 * Inserting a member in the middle shifts the values of every later one.
 */
namespace AlbeDor.Model.Enums
{
    /// <summary>
    /// Команды из меню
    /// </summary>
    public enum Operation
    {
        None = 0,
        OpenRenderWindow,
        OpenAddSubjectWindow,
        OpenAddLuminaryWindow,
        OpenAddSensorWindow,
        OpenAddOjectWindow,
        OpenOptionsWindow,
        ResetCamera,
        Undo,
        Redo,
        OpenHelpWindow,
        Delete,
        Save,
        Copy,
        Cut,
        Paste,
        
        /// <summary>
        /// Mutex for SelectionType.Raster, StandaloneSceneObject
        /// </summary>
        Translate,
        /// <summary>
        /// Mutex for SelectionType.Raster
        /// </summary>
        Rotate,
        /// <summary>
        /// Mutex for SelectionType.Raster, StandaloneSceneObject
        /// </summary>
        Scale,

        Cluster,

        NewProject,
        OpenProject,

        #region viewport common commands
        MaximizeRestoreActiveViewport,
        ActiveViewportViewLeft,
        ActiveViewportViewRight,
        ActiveViewportViewFront,
        ActiveViewportViewBack,
        ActiveViewportViewTop,
        ActiveViewportViewBottom,
        ActiveViewportViewFree,
        Grid,
        FakeColors,
        Light,
        Redraw,
        #endregion
    }
}
