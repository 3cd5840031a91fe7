// Namespaces the parts import without using anything from them yet.
namespace Norvilio.AI.Gemini { }
namespace Norvilio.AI.Huawei { }
namespace Norvilio.AI.Rita { }
namespace Norvilio.AI.SiliconFlow { }
namespace Norvilio.AI.Volcengine.Doubao { }
