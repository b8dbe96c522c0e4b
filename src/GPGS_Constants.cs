/// <summary>
/// Holds compile-time string constants: five achievement identifiers and one application package
/// name.
/// </summary>
public static class GPGS_Constants
{
    public const string achievement_4 = "ACHIEVEMENT_ID_4";

    public const string achievement_5 = "ACHIEVEMENT_ID_5";

    public const string package_name = "com.example.adventuretime";

    public const string achievement_1 = "ACHIEVEMENT_ID_1";

    public const string achievement_2 = "ACHIEVEMENT_ID_2";

    public const string achievement_3 = "ACHIEVEMENT_ID_3";
}
