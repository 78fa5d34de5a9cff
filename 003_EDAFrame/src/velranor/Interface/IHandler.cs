/*
 * IHandlerMgr.Init calls InitHandler once on each handler registered through AddHandler.
 */
namespace velranor.Interface
{
    public interface IHandler
    {
        void InitHandler();
    }
}
