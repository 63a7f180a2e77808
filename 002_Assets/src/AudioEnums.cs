/// <summary>
/// Determines the sound ducking setting.
/// </summary>
public enum SoundDuckingSetting
{
    /// <summary>
    /// The do not duck setting.
    /// </summary>
    DoNotDuck,

    /// <summary>
    /// The only duck SFX setting.
    /// </summary>
    OnlyDuckSFX,

    /// <summary>
    /// The only duck music setting.
    /// </summary>
    OnlyDuckMusic,

    /// <summary>
    /// The duck all setting.
    /// </summary>
    DuckAll,
}

/// <summary>
/// Determines the sound pocket type.
/// </summary>
public enum SoundPocketType
{
    /// <summary>
    /// The additive type.
    /// </summary>
    Additive,

    /// <summary>
    /// The subtractive type.
    /// </summary>
    Subtractive,
}
