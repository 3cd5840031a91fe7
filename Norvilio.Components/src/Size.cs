namespace Norvilio.Components;

/// <summary>
/// Represents size variants for UI components including spacing, padding, margins, and visual dimensions.
/// These values control the sizing of components throughout the application.
/// </summary>
public enum Size : byte
{
  /// <summary>
  /// Extra extra small size for minimal spacing and minimal UI elements.
  /// Most compact variant available.
  /// </summary>
  ExtraExtraSmall,
  /// <summary>
  /// Extra small size for compact UI elements.
  /// Smaller than <see cref="Small"/> in scale.
  /// </summary>
  ExtraSmall,
  /// <summary>
  /// Small size for compact UI elements.
  /// Smaller than <see cref="Medium"/> in scale.
  /// </summary>
  Small,
  /// <summary>
  /// Medium size.
  /// Standard sizing for typical UI elements.
  /// </summary>
  Medium,
  /// <summary>
  /// Large size for prominent UI elements.
  /// Larger than <see cref="Medium"/> in scale.
  /// </summary>
  Large,
  /// <summary>
  /// Extra large size for maximum emphasis and largest UI elements.
  /// Largest variant available.
  /// </summary>
  ExtraLarge
}
