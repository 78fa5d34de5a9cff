/*
 * Defines plain shapes for command messages: a command name, an optional typed payload, and for
 * results a client port, a status code defaulting to 0 and an error text defaulting to empty.
 */
namespace velranor.Model
{
    public class BaseCmdModel
    {
        public string Command;
    }

    public class ResultModel<T> : BaseCmdModel
    {
        public T Data;
        public string ClientPort;
        public int Result = 0;
        public string ErrInfo = string.Empty;
    }
    public class SendModel<T> : BaseCmdModel
    {
        public T Data;
    }
    public class BaseResultData
    {
        public int ClientPort;
        public string id;
    }
}
