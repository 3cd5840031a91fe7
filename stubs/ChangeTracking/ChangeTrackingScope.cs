// Stands in for SourceGeneration.ChangeTracking's ChangeTrackingScope: when a watched value counts as changed at an accept.
namespace SourceGeneration.ChangeTracking;

public enum ChangeTrackingScope
{
    /// <summary>The value was replaced, or the tracked value itself changed (not its children).</summary>
    Root,
    /// <summary>Only when the value was replaced by another instance.</summary>
    CurrentInstanceOnly,
    /// <summary>The value was replaced, or the collection's count changed.</summary>
    Growth,
    /// <summary>The value was replaced, or it or anything tracked below it changed.</summary>
    Cascading,
    /// <summary>At every accept of the watched state.</summary>
    Always,
}
