namespace Norvilio.OneSite;

/// <summary>A part of a site that the designer can select: a section, a content block or a grid item.</summary>
public interface IOneSiteComponent;
