namespace Norvilio.Components.Actions;

/// <summary>
/// Represents URL navigation actions for dispatching navigation events.
/// These actions are used to trigger navigation within the application.
/// </summary>
public enum UrlAction
{
  /// <summary>
  /// Default URL action representing standard navigation.
  /// </summary>
  Default,
  /// <summary>
  /// Action that navigates to the terms and privacy page.
  /// </summary>
  TermsPrivacy
}
