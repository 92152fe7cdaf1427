/*
 * Moves the base points of a set of scene objects as one undoable step, with old and new
 * Transforms per object. Execute and Undo pass the new or old dictionary to the scene manager's
 * TransformPivots, without the StartTransformation/EndTransformation bracket that TransformObjects
 * uses. Commands over the same object set merge.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.UI.Strings;
using System;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class TransformPivot : IAppCommand, IGroupable
{
   private readonly SceneManager _logicalTree;
   private readonly System.Collections.Generic.Dictionary<LCSceneObject, Transforms> _oldTransform;
   private System.Collections.Generic.Dictionary<LCSceneObject, Transforms> _newTransform;

   public TransformPivot(SceneManager logicalTree, OldNewMapValues<LCSceneObject, Transforms> map)
   {
      // A null or empty map is rejected with ArgumentException.
      if (map == null || !map.Any())
         throw new ArgumentException("TransformPivot. Objects is incorrect");

      DisplayName = Resources.Cmd_TransformObjects;
      _oldTransform = map.ToDictionary(a => a.Key, b => b.Value.Old);
      _newTransform = map.ToDictionary(a => a.Key, b => b.Value.New);
      _logicalTree = logicalTree;
   }

   #region IAppCommand

   public bool CommandChangesProject => true;

   public string DisplayName { get; set; }

   public void Execute() { Transform(_newTransform); }

   public void Undo() { Transform(_oldTransform); }

   private void Transform(System.Collections.Generic.Dictionary<LCSceneObject, Transforms> transform) { _logicalTree.TransformPivots(transform); }

   /// <summary>
   /// Two pivot commands merge only when they touch the same set of objects.
   /// </summary>
   public bool CanGroupWithPrevious(IAppCommand command) { return command is TransformPivot p && p._newTransform.Count == _newTransform.Count && p._newTransform.Keys.All(_newTransform.ContainsKey); }

   public void GroupWithPrevious(IAppCommand command)
   {
      var c = command as TransformPivot;
      // Only the new state is taken from the argument; the old dictionary is kept, so Undo
      // restores the state this command recorded.
      _newTransform = c._newTransform;
   }

   #endregion IAppCommand
}
