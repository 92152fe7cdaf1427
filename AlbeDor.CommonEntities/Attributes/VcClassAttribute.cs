/*
 * Class attribute that pairs a JSON name with a version. Two instances are equal when both the
 * version and the name match, and the hash comes from the same "name_version" string, so JsonName
 * "Lamp" with Version 2 gives "Lamp_2".
 */
using System;

namespace AlbeDor.CommonEntities.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class VcClassAttribute : Attribute
{
	public string JsonName { get; set; }

	public int Version { get; set; }

	public override string ToString()
	{
		return JsonName + "_" + Version;
	}

	public override int GetHashCode()
	{
		return ToString().GetHashCode();
	}

	public override bool Equals(object obj)
	{
		if (obj is VcClassAttribute vcClassAttribute && vcClassAttribute.Version == Version)
		{
			if (vcClassAttribute.JsonName.Equals(JsonName))
			{
				return true;
			}
		}
		return false;
	}
}
