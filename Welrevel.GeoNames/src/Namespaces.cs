// Namespaces the parts import without using anything from them yet.
namespace Welrevel.GeoNames.Models { }
