/*
 * Stores a settable position and returns it unchanged through GetPosition.
 */
namespace ElneTo
{
    public class Tab : ITab
    {
        public double Position { get; set; }

        public double GetPosition()
        {
            return Position;
        }
    }
}
