/*
 * Marker attribute with no data, allowed once on a property or a field.
 */
namespace AlbeDor.CommonEntities.Attributes;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
public class SaveLoadAttribute : Attribute
{
}
