/*
 * Moves objects together with their base points as one undoable step, keyed by scene object with a
 * pair of Transforms per object. The constructor splits the old/new map into two dictionaries, and
 * Execute hands the new one and Undo the old one to the scene manager's TransformObjectsAndPivots.
 * Any two such commands can merge, combining their object sets.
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

/// <summary>
/// Moving and rotating the base point of an object. 
/// </summary>
public class TransformObjectAndPivot : IAppCommand, IGroupable
{
   private readonly SceneManager _logicalTree;
   private readonly System.Collections.Generic.Dictionary<
      LCSceneObject, System.Tuple<Transforms, Transforms>> _oldTransform;

   private System.Collections.Generic.Dictionary<
      LCSceneObject, System.Tuple<Transforms, Transforms>> _newTransform;

   public TransformObjectAndPivot(SceneManager logicalTree,
      OldNewMapValues<LCSceneObject, System.Tuple<Transforms, Transforms>> map,
      ReferenceSystems referenceSystem)
   {
      // A null or empty map is rejected, so the command holds at least one object.
      if (map == null || !map.Any())
         throw new ArgumentException("TransformPivot. Objects is incorrect");

      DisplayName = Resources.Cmd_TransformObjects;
      _oldTransform = map.ToDictionary(a => a.Key, b => b.Value.Old);
      _newTransform = map.ToDictionary(a => a.Key, b => b.Value.New);
      ReferenceSystem = referenceSystem;
      _logicalTree = logicalTree;
   }

   #region IAppCommand

   public bool CommandChangesProject => true;

   public string DisplayName { get; set; }
   public ReferenceSystems ReferenceSystem { get; set; }

   public void Execute() { Transform(_newTransform); }

   public void Undo() { Transform(_oldTransform); }

   private void Transform(
      System.Collections.Generic.Dictionary<
         LCSceneObject, 
         System.Tuple<Transforms, Transforms>> transform)
   {
      // Execute and Undo share this path and differ only in which dictionary they pass.
      _logicalTree.TransformObjectsAndPivots(transform);
   }

   public bool CanGroupWithPrevious(IAppCommand command)
   {
      // Unlike TransformObjects, there is no check on the object set: commands moving different
      // objects merge, and the merged dictionaries hold the union of both sets.
      return command is TransformObjectAndPivot;
   }

   public void GroupWithPrevious(IAppCommand command)
   {
      var c = command as TransformObjectAndPivot;
      // The new transforms are taken over; the old ones keep the state before the first
      // merged change, and are added for objects that change did not move.
      foreach (var pair in c._newTransform)
         _newTransform[pair.Key] = pair.Value;
      foreach (var pair in c._oldTransform)
         if (!_oldTransform.ContainsKey(pair.Key))
            _oldTransform.Add(pair.Key, pair.Value);
   }

   #endregion IAppCommand
}
