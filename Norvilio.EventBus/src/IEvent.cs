using System.Text.Json.Serialization;

namespace Norvilio.EventBus;

/// <summary>
/// 事件总线推送的消息，具体类型由 <see cref="EventBusMessageType"/> 注册的鉴别值决定
/// </summary>
[JsonPolymorphic]
public interface IEvent
{
}
