namespace Norvilio.Components;

/// <summary>
/// Represents sorting options for data listing and grid components.
/// These values determine how data should be ordered when displayed.
/// </summary>
public enum SortProperty
{
  /// <summary>
  /// Sort by creation date in descending order (newest first).
  /// This is the default sorting option.
  /// </summary>
  CreatedAtDesc,

  /// <summary>
  /// Sort by creation date in ascending order (oldest first).
  /// </summary>
  CreatedAtAsc
}
