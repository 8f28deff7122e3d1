// The photo editor views import this namespace; what they call comes from GuiBehaviour.
namespace CustomExtensions
{
}
