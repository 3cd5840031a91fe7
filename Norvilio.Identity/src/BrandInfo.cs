/*
 * Brand record serialized under one-letter JSON names; its partial properties get their bodies
 * from the SourceGeneration.ChangeTracking generator, and null optional fields are left out of the
 * output.
 */
using SourceGeneration.ChangeTracking;
using System.Text.Json.Serialization;

namespace Norvilio.Identity;

[ChangeTracking(false)]
public partial class BrandInfo
{
    /// <summary>
    /// Id is omitted when it equals Guid.Empty, the same value that makes IsAgent false.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    [JsonPropertyName("i")]
    public Guid Id { get; set; }

    [JsonPropertyName("n")]
    public partial string Name { get; set; }

    [JsonPropertyName("m")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public partial string Manufacturer { get; set; }

    [JsonPropertyName("d")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public partial string Domain { get; set; }

    [JsonPropertyName("h")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public partial string LogoHash { get; set; }

    [JsonPropertyName("c")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContactInfo Contacts { get; init; }

    /// <summary>
    /// Any non-empty Id counts as an agent brand; IsAgent and UpdatedAt are neither written to nor
    /// read from JSON.
    /// </summary>
    [JsonIgnore]
    public bool IsAgent => Id != Guid.Empty;

    [JsonIgnore]
    public partial long UpdatedAt { get; set; }
}
