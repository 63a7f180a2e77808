// Stand-in for the Boomlagoon JSON parser (Boomlagoon.JSON): imported, nothing from it is used.
namespace Boomlagoon.JSON
{
}
