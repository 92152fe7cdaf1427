/*
 * Keeps undo and redo stacks of app commands. Execute runs a command, marks the project changed
 * when the command reports that it changes it, records it for undo and empties the redo stack.
 * Undo and Redo move commands between the stacks, bracketed by the scene manager's transformation
 * calls. Consecutive groupable commands merge into the undo stack's top entry, and events report
 * stack changes.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Services.ProjectManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Formats.Asn1;
using System.Linq;

namespace AlbeDor.Model.Services.History
{
    public class HistoryManager
    {
        private readonly IProjectManager _projectManager;
        private readonly SceneManager _sceneManager;
        private readonly Stack<IAppCommand> _undoStack;
        private readonly Stack<IAppCommand> _redoStack;
        /// <summary>
        /// True only while Undo or Redo is running a command. Execute returns at once while it is
        /// set, so commands that fire Execute during replay are neither run nor recorded.
        /// </summary>
        private bool _isUndoRedoProcessStarted;

        public HistoryManager(IProjectManager projectManager, SceneManager sceneManager)
        {
            _undoStack = new Stack<IAppCommand>();
            _redoStack = new Stack<IAppCommand>();
            
            _projectManager = projectManager;
            _sceneManager = sceneManager;
        }

        /// <summary>
        /// These are snapshot copies in pop order, so index 0 is the command the next Undo or Redo
        /// would take.
        /// </summary>
        public ReadOnlyCollection<IAppCommand> UndoCommands => _undoStack.ToList().AsReadOnly();
        public ReadOnlyCollection<IAppCommand> RedoCommands => _redoStack.ToList().AsReadOnly();

        public bool CanUndo => _undoStack.Any();
        public bool CanRedo => _redoStack.Any();

        public void Execute(IAppCommand cmd, bool addCommandToUndoStack = true)
        {
            if (_isUndoRedoProcessStarted)
                return;

            if (cmd == null)
                throw new ArgumentNullException(nameof(cmd));

            cmd.Execute();

            if (cmd.CommandChangesProject)
                _projectManager.IsProjectChanged = true;

            // Passing false runs the command without recording it and leaves the redo stack
            // intact.
            if (addCommandToUndoStack)
            {
                AddCommandToUndo(cmd);
                // A newly recorded action drops the redo history, because those commands followed
                // a state that no longer exists.
                _redoStack.Clear();
            }
        }

        public void Undo()
        {
            if (!_undoStack.Any())
                return;

            IAppCommand? appCommand = _undoStack.Pop();
            if (appCommand == null)
                return;

            try
            {
                // The finally block makes sure EndTransformation runs and the guard flag resets
                // even when the command's Undo throws.
                _sceneManager?.StartTransformation();
                _isUndoRedoProcessStarted = true;

                appCommand.Undo();
                _redoStack.Push(appCommand);
            }
            finally
            {
                _sceneManager?.EndTransformation();
                _isUndoRedoProcessStarted = false;
            }

            UndoCommandsChanged?.Invoke(this, EventArgs.Empty);
            RedoCommandsChanged?.Invoke(this, EventArgs.Empty);
        }
        public void Redo()
        {
            if (!_redoStack.Any())
                return;


            try
            {
                _sceneManager?.StartTransformation();
                _isUndoRedoProcessStarted = true;

                IAppCommand? appCommand = _redoStack.Pop();
                // Redo replays a command through Execute and pushes it straight onto the undo
                // stack. This skips grouping and the project-changed flag.
                appCommand.Execute();
                _undoStack.Push(appCommand);
            }
            finally
            {
                _sceneManager?.EndTransformation();
                _isUndoRedoProcessStarted = false;
            }

            UndoCommandsChanged?.Invoke(this, EventArgs.Empty);
            RedoCommandsChanged?.Invoke(this, EventArgs.Empty);
        }
        public void Clear()
        {

            _undoStack.Clear();
            _redoStack.Clear();

            UndoCommandsChanged?.Invoke(this, EventArgs.Empty);
            RedoCommandsChanged?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// If the undo stack's top entry is groupable and accepts the new command, the new command
        /// is folded into it. Popping and re-pushing that same object leaves it as the single top
        /// entry. For example, three compatible commands recorded in a row leave one stack entry
        /// instead of three.
        /// </summary>
        public void AddCommandToUndo(IAppCommand newCommand)
        {
            IAppCommand command = newCommand;

            if (_undoStack.Any())
            {
                var previousCommand = _undoStack.Peek();

                if (previousCommand is IGroupable groupableCommand && groupableCommand.CanGroupWithPrevious(newCommand))
                {
                    groupableCommand.GroupWithPrevious(newCommand);
                    _undoStack.Pop();
                    command = previousCommand;
                }
            }
            
            _undoStack.Push(command);
            UndoCommandsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised after Undo, Redo, Clear and AddCommandToUndo. Execute clears the redo stack
        /// without raising RedoCommandsChanged.
        /// </summary>
        public event EventHandler? UndoCommandsChanged;
        public event EventHandler? RedoCommandsChanged;
    }
}
