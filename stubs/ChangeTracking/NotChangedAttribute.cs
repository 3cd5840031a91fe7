// Stands in for SourceGeneration.ChangeTracking's [NotChanged]: a property whose writes mark nothing changed.
namespace SourceGeneration.ChangeTracking;

[AttributeUsage(AttributeTargets.Property)]
public sealed class NotChangedAttribute : Attribute;
