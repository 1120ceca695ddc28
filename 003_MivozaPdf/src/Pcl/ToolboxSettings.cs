/*
 * Holds a flat set of short and int compile-time constants in a struct with no instance state,
 * read as ToolboxSettings.name.
 */
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Every member is const, so the compiler copies each value into the code that uses it, and
    /// changing one needs that code rebuilt; an instance of the struct carries nothing.
    /// </summary>
    internal struct ToolboxSettings
    {
        internal const short activeContainer = -173;

        internal const short node = -174;

        internal const short pathID = -156;

        internal const short previousAddress = -157;

        internal const short previousReason = -39;

        internal const short lockInstance = -110;

        /// <summary>
        /// Equal numbers appear under different types, for example addressCount (short 2) and
        /// firstData (int 2), so comparing such pairs widens the short to int.
        /// </summary>
        internal const short addressCount = 2;

        internal const int firstData = 2;

        internal const int fontList = 1;

        internal const int dataInstance = 38;

        /// <summary>
        /// 65535 is above short's 32767 limit, so keywordsID, categoryList and currentData could
        /// not be declared short.
        /// </summary>
        internal const int keywordsID = 65535;

        internal const int categoryList = 65535;

        internal const short firstLock = -169;

        internal const short optionsCount = -168;

        internal const short urlDisposed = -161;

        internal const short idToken = -160;

        internal const short nodeAvailable = -159;

        internal const int currentData = 65535;

        internal const short logCollection = -163;

        internal const short currentVariable = -164;

        internal const short outputToken = 1;

        internal const short lineEnabled = -162;

        internal const int versionLength = 0;

        internal const int url = 1;

        internal const int optionsLength = 2;

        internal const int nextOptions = 8;

        internal const int dataAvailable = 1;

        internal const int urlLength = 4;

        internal const int cancelDisposed = 2;

        internal const int variableEnabled = 16;

        internal const short rootWrapper = -175;

        internal const short reasonToken = -177;

        internal const short urlCache = -109;

        internal const short currentVersion = -111;

        internal const short cancelList = 6;

        internal const short nodeDisposed = -112;

        internal const int timerID = 31;

        internal const int firstUrl = 3;

        internal const int lastColor = 7;

        internal const int categoryAvailable = 5;

        internal const int managerCount = 0;

        internal const int windowHeader = 1;

        internal const int syncObjectID = 2;

        internal const int activeTimer = 0;

        internal const int uriMap = 7;

        internal const short windowPosition = -171;
    }
}
