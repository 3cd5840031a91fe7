/*
 * Pairs a display name with a delegate that yields sample section or section content data on
 * request.
 */
using Norvilio.OneSite.Contents;

namespace Norvilio.OneSite.Components.Designer;

class SectionTemplate
{
	public required string Name { get; set; }
	public required Func<Norvilio.OneSite.Section> GetSimpleData { get; init; }
}

class SectionContentTemplate
{
	public required string Name { get; set; }
	public required Func<SectionContent> GetSimpleData { get; init; }
}
