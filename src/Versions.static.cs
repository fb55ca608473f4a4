/// <summary>
/// Major/minor versions of all the program elements that should either
/// be public or kept in sync.
/// Protocols, minimum compatable components, etc
/// </summary>
public class Versions 
{
    /// <summary>
    /// These are static readonly rather than const, so other assemblies read them at run time
    /// rather than copying them when compiled.
    /// </summary>
    public static readonly int BUILD_REVISION = 10547;
    public static readonly float DISTRO_VERSION = 0.0f;

	/// <summary>
	/// Builds from this revision up to BUILD_REVISION count as compatible.
	/// </summary>
	public static readonly int LAST_COMPATABLE_BUILD_REVISION = 10151;
	
    /// Minimum asset revision we must have to run the game
	public static readonly int MINIMUM_ASSET_REVISION = 10547;
    
    /// Cache key - asset pack bundle must downloaded if this value changes
    public static readonly string DEFAULT_ASSET_VERSION = "10547_1";

    /// The pack assets downloaded for Android 1.2.0 and should never be cleared out, even if not used.
    public static readonly string[] START_PACKS = new string[] {
        "Battlefield",
        "CoreFX_1",
        "CoreFX_2",
        "CoreFX_3",
        "Dark_Angels_FE",
        "EnvironmentJungle",
        "EnvironmentMountains",
        "EnvironmentUrban",
        "ImpG_FE",
        "Miscellaneous",
        "Ork_FE",
        "Shared_Buildings",
        "BAD_Ork_Buildings",
        "BAD_Ork_Units",
        "BAD_Ork_Units_2",
        "Dark_Angels_Buildings",
        "Dark_Angels_Units",
        "Dark_Angels_Units_2",
        "DEATH_Ork_Buildings",
        "DEATH_Ork_Units",
        "DEATH_Ork_Units_2",
        "ImperialGuardUnits",
        "Imperial_Buildings",
        "MUSIC_DarkAngel",
        "MUSIC_ImperialGuard",
        "MUSIC_Ork",
        "MUSIC_Shared",
        "Ork_Buildings",
        "Ork_Units",
        "Ork_Units_2",
        "SFX_DarkAngel",
        "SFX_ImperialGuard",
        "SFX_Ork",
        "SFX_Shared",
        "SPEECH_DarkAngel",
        "SPEECH_ImperialGuard",
        "SPEECH_Ork"
    };

    /// File sizes of initial asset packs (in MB)
    public static readonly float[] START_PACK_SIZES = new float[] {
        2.9f,
        2f,
        1.8f,
        2.4f,
        0.1f,
        3.9f,
        2.3f,
        3.1f,
        0.1f,
        9.5f,
        7.2f,
        0.1f,
        0.1f,
        3.9f,
        2.9f,
        10.4f,
        0.1f,
        4.8f,
        2.2f,
        2.1f,
        5.1f,
        4.5f,
        2.7f,
        7.5f,
        6.9f,
        2.1f,
        5.1f,
        4.5f,
        2.1f,
        5.1f,
        4.5f
    };


    public static readonly bool finalBuild = true;

	public static readonly int TEXT_VERSION = 23;

    public static readonly bool   STEAM_BETA = false;
    
	public static readonly string PLATFORM_STRING = "Android_PVRTC";
}
