// Imported by the Avatar actions; the namespace holds nothing they use.
namespace TelsaTor
{
}
