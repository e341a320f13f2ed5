/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace TalbeRio.Connect
{
    public delegate void Execute();
}
