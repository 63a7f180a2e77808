/*
 * Bundles clan data with an OnlyShow flag.
 */
using Assets.Scripts.Data.Multiplayer;
namespace Assets.Scripts.Windows
{
  public struct ClanContexData
  {
    public bool OnlyShow;
    public ClanData Clan;
  }
}
