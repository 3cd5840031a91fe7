// Namespaces the parts import without using anything from them yet.
namespace Norvilio.MatrixFramework.Automation.Spring { }
