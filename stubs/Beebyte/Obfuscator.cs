// Stand-in for the Beebyte obfuscator's attributes (Beebyte.Obfuscator): imported, nothing from it is used.
namespace Beebyte.Obfuscator
{
}
