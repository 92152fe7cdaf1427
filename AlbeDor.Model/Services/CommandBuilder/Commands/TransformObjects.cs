/*
 * Moves a set of scene objects as one undoable step, holding an old and a new Transforms value per
 * object. Execute and Undo pass the new or old dictionary to the scene manager's TransformObjects,
 * bracketed by StartTransformation and EndTransformation. Moves of the same object set merge,
 * keeping this command's old state and taking the argument's new one.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.UI.Strings;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class TransformObjects : IAppCommand, IGroupable
{
   private readonly SceneManager _logicalTree;
   private readonly System.Collections.Generic.Dictionary<LCSceneObject, Transforms> _oldTransform;
   private System.Collections.Generic.Dictionary<LCSceneObject, Transforms> _newTransform;

   public TransformObjects(SceneManager logicalTree,
      OldNewMapValues<LCSceneObject, Transforms> map, 
      ReferenceSystems referenceSystem)
   {
      if (map == null || !map.Any())
         throw new System.ArgumentException("TransformObjects. Objects is incorrect");

      DisplayName = Resources.Cmd_TransformObjects;
      _oldTransform = map.ToDictionary(a => a.Key, b => b.Value.Old);
      _newTransform = map.ToDictionary(a => a.Key, b => b.Value.New);
      ReferenceSystem = referenceSystem;
      _logicalTree = logicalTree;
   }

   #region IAppCommand

   public bool CommandChangesProject => true;

   public string DisplayName { get; set; }

   private ReferenceSystems ReferenceSystem { get; set; }

   public void Execute()
   {
      _logicalTree.StartTransformation();
      try
      {
         Transform(_newTransform);
      }
      finally { _logicalTree.EndTransformation(); }
   }

   public void Undo()
   {
      _logicalTree.StartTransformation();
      try
      {
         Transform(_oldTransform);
      }
      finally { _logicalTree.EndTransformation(); }
   }

   private void Transform(System.Collections.Generic.Dictionary<LCSceneObject, Transforms> transform) 
   {
      _logicalTree.TransformObjects(transform);
   }

   /// <summary>
   /// Since dictionary keys are unique, equal counts plus every key contained means equal sets:
   /// {A,B} merges with {B,A} but not with {A} or {A,C}.
   /// </summary>
   public bool CanGroupWithPrevious(IAppCommand command)
   {
      // Two transform commands merge only when they move the same set of objects.
      return command is TransformObjects cmd
         && cmd._newTransform.Count == _newTransform.Count
         && cmd._newTransform.Keys.All(_newTransform.ContainsKey);
   }

   public void GroupWithPrevious(IAppCommand command)
   {
      if (command is not TransformObjects cmd)
         return;

      // The argument's dictionary replaces this one by reference; the old dictionary is untouched,
      // so Undo still returns to this command's starting state.
      _newTransform = cmd._newTransform;
   }

   #endregion IAppCommand
}
