/*
 * Holds static settings that all parts of the tool share: the server, the authentication choice
 * and credentials, the source folder and extension, the destination folder, and a restore-time
 * flag.
 */
namespace SQLMultiRestore_v1_0_0_0
{
    class GlobalVariables
    {
        public static int Step1Status = 0;
        public GlobalVariables()
        {
        }
        public static string Step1Servers = "";
        public static string Step1Auth = "";
        public static string Step1Login = "";
        public static string Step1Password = "";
        public static string Step2SourcePath = "";
        public static string Step2Extension = "bak";
        public static string Step2ExtensionParsed = "";
        public static string Step3DestinationPath = "";
        /// <summary>
        /// DatabaseRestore sets this to 1 when its destination path is longer than three
        /// characters, and otherwise to 0.
        /// </summary>
        public static int SoftUtilsDestinationFlag = 0;
    }
}
