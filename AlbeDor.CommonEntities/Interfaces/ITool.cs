/*
 * Every tool reports a Type through its read-only ToolType property.
 */
using System;

namespace AlbeDor.CommonEntities.Interfaces;

public interface ITool
{
    Type ToolType { get; }
}
