using Assets.Scripts.Objects.LeveledCards.Stats;
namespace Assets.Scripts.Objects.LeveledCards.Stats
{
  /// <summary>
  /// Provides access to the player card stats against abilities, taunt, health, stun, stealth, damageOnTime, poisoning and initiative
  /// </summary>
  public interface IPlayerStatsHolder
  {
    /// <summary>
    /// Get-only; replacing the PlayerStats instance is left to implementations.
    /// </summary>
    PlayerStats PlayerStats { get; }
  }
}
