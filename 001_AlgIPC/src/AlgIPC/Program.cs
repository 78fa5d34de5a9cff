/*
 * Entry point; its only action is constructing an AllegroTcp instance.
 */
namespace AlgIPC
{
    class Program
    {
        static void Main(string[] args)
        {
            new AllegroTcp();
        }
    }
}
