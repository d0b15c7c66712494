/*
 * A tab stop reduced to its position.
 */
namespace ElneTo
{    
    public interface ITab
    {
        double GetPosition();
    }
}
