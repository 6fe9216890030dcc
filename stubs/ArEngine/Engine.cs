// Stand-in for the native render engine behind the toolkit wrappers (001): placeholder until
// the engine issue fills it.
namespace ArNxtToolkit
{
}
