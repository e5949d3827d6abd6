/// <summary>
/// Imported by the Avatar actions; the namespace holds nothing they use.
/// </summary>
namespace TelsaTor
{
}
