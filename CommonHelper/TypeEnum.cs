/*
 * Labels passed to the Logger constructor; the chosen member's name, via ToString, becomes the
 * layer column of each log line.
 */
namespace CommonHelper
{
    public enum TypeEnum
    {
        OutLook,
        Form,
        Ribbon,
        Server,
        DB,
        Test,
        JsonModel,
        CommonHelper,
        LOG4NET,
        Log4Net,
        File,
        Trace,
        DailyFile,
        Console,
        LEVEL_DEBUG,
        LogFile,
        Plugins,
        TRANSFERENGINE,
        UserInfo
    }
}
