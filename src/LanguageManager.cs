/// <summary>
/// Texts of the gameplay scene in the selected language. English is the default.
/// </summary>
public class LanguageManager
{
    public static string selectedLanguage = "en";

    public static string exitChapter = "Exit chapter";
    public static string areYouSureReturnToChapterSelection = "Are you sure you want to return to the chapter selection?";
    public static string yes = "Yes";
    public static string no = "No";
    public static string tapToContinue = "Tap to continue";
}
