// Stand-in for the JetBrains code annotations (JetBrains.Annotations): imported, nothing from it is used.
namespace JetBrains.Annotations
{
}
