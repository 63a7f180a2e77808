// Stand-in for the Zenject dependency injection library (Zenject): imported, nothing from it is used.
namespace Zenject
{
}
