/// <summary>
/// Language for device setting
/// </summary>
public enum LanguageIDs
{
    English = 1,

    French = 2,

    Spanish = 3,

    German = 4,

    Italian = 5,

    Portuguese = 6,

    SimplifiedChinese = 7
}
