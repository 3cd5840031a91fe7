// Stands in for SourceGeneration.ChangeTracking's [ChangeTracking]: the generator implements the partial properties
// of the marked partial class and its change tracking. With trackableBase the tracking members are protected (and
// the cascading accept virtual), so tracked subclasses share them; without it they are private.
namespace SourceGeneration.ChangeTracking;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class ChangeTrackingAttribute(bool trackableBase = true) : Attribute
{
    public bool TrackableBase { get; } = trackableBase;
}
