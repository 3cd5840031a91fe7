using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class ContactsContent : SectionContent
{
	[JsonPropertyName("contacts")]
	public Dictionary<ContactType, string> Contacts { get; set; } = [];

	public string? GetContact(ContactType type) => Contacts.GetValueOrDefault(type);

	/// <summary>An empty value removes the contact.</summary>
	public void SetContact(ContactType type, string? value)
	{
		if (string.IsNullOrEmpty(value) ? Contacts.Remove(type) : Contacts.GetValueOrDefault(type) != value)
		{
			if (!string.IsNullOrEmpty(value))
				Contacts[type] = value;
			NotifyChanged();
		}
	}

	protected override SectionContent DeepClone()
		=> new ContactsContent() { Contacts = new(Contacts) };
}
