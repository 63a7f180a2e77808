using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards.Stats
{
  /// <summary>
  /// The base stats of the card. Also used as a component to access the strenth/jump/speed of the card.
  /// </summary>
  public interface ICardBaseStats
  {
    void AllStatsFromCardData();

    float SingleStrengthUpgradeBonus { get; }

    float SingleJumpUpgradeBonus { get; }

    float SingleSpeedUpgradeBonus { get; }

    /// <summary>
    /// Strength, jump and speed share one shape: Base, MaxUpgrades, MaxBonus and Upgrades are
    /// settable, while Bonus and Total are read-only.
    /// </summary>
    float BaseStrength { get; set; }

    int MaxStrengthUpgrades { get; set; }

    float MaxStrengthBonus { get; set; }

    int StrengthUpgrades { get; set; }

    float StrengthBonus { get; }

    float StrengthTotal { get; }

    float BaseJump { get; set; }

    int MaxJumpUpgrades { get; set; }

    float MaxJumpBonus { get; set; }

    int JumpUpgrades { get; set; }

    float JumpBonus { get; }

    float JumpTotal { get; }

    float BaseSpeed { get; set; }

    int MaxSpeedUpgrades { get; set; }

    float MaxSpeedBonus { get; set; }

    int SpeedUpgrades { get; set; }

    float SpeedBonus { get; }

    float SpeedTotal { get; }

    /// <summary>
    /// Health has only a base and a total, with no upgrade counters.
    /// </summary>
    float BaseHealth { get; set; }

    float HealthTotal { get; }

    /// <summary>
    /// Card id
    /// </summary>
    CardID CardID { get; }

    /// <summary>
    /// Card level
    /// </summary>
    int CardLevel { get; }

    /// <summary>
    /// Declared directly rather than through IDisposable, so a using statement cannot call it.
    /// </summary>
    void Dispose();
  }

}
