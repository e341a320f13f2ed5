/*
 * Declares a model type that carries no fields or methods.
 */
namespace TalbeRio.Connect.Model
{
    public class Segment
    {
    }
}
