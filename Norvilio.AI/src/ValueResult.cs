using System.Text.Json;
using System.Text.Json.Serialization;

namespace Norvilio.AI;

/// <summary>
/// 单个值
/// </summary>
public class ValueResult<T>
{
	public ValueResult()
	{

	}
	public ValueResult(T value)
	{
		Value = value;
	}
	/// <summary>
	/// 值
	/// </summary>
	[JsonPropertyName("v")]
	public T Value { get; set; }
}
