/*
 * Severity levels an editor help box can show, from none up to error.
 */
namespace DorlaVia.EditorUtils.EditorAttributes
{
    public enum HelpBoxMessageType { None, Info, Warning, Error }
}
