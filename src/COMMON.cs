// Views of the former common library import this namespace; what they use from it now lives in
// the global namespace.
namespace COMMON
{
}
