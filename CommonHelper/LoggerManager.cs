/*
 * Hands out loggers through one lazily created LoggerManager. Create builds a new Logger on every
 * call, tagged with the given layer and name.
 */
namespace CommonHelper
{
    public class LoggerManager
    {
        private static LoggerManager instance_ = null;

        private LoggerManager()
        {
        }

        public static LoggerManager Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new LoggerManager();
                }
                return instance_;
            }
        }

        /**
         * name  : Create
         * @brief: 生成日志实例
         * @param layerenum:层枚举，标识是哪个层次,和是否写入文件相关
         * @param className: 本身为类名，为了使日志更加精确，这主人要设置为 类名 + 函数名（参考Logger.cs）
         */
        public ILogger Create(TypeEnum layerenum,string className)
        {
            // Nothing is cached, so two calls with the same arguments return separate instances.
            return new Logger(layerenum, className);
        }
    }
}
